using UnityEngine;

/// <summary>
/// Base of the UI scripts: sounds through the kept "Sound" and "Music" objects, tips, the confirm box
/// and the joystick setting.
/// </summary>
public class MonoBehaviourBase : MonoBehaviour
{
    /// <summary>
    /// Plays a clip from Resources/Sounds by name, e.g. "sound-ui-opera".
    /// </summary>
    public void playSoundEffect(string clipName)
    {
        playSoundEffect(Resources.Load<AudioClip>("Sounds/" + clipName));
    }

    public void playSoundEffect(AudioClip clip)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag("Sound");
        if (soundObj != null)
        {
            AudioSource source = soundObj.GetComponent<AudioSource>();
            source.clip = clip;
            source.Play();
        }
    }

    /// <summary>
    /// Loops the clip on the "Music" object; the same clip already playing goes on undisturbed.
    /// </summary>
    public void playBackGroundMusic(AudioClip clip)
    {
        GameObject musicObj = GameObject.FindGameObjectWithTag("Music");
        if (musicObj != null)
        {
            AudioSource source = musicObj.GetComponent<AudioSource>();
            if (source.clip == clip && source.isPlaying)
            {
                return;
            }
            source.clip = clip;
            source.loop = true;
            source.Play();
        }
    }

    public void ShowTips(string content)
    {
        TipsUtils.ShowTips(content);
    }

    public void ShowConifrmPanel(string content, ConfirmHandleDelegate okHandle, ConfirmHandleDelegate cancelHandle, bool showCancel)
    {
        TipsUtils.ShowConifrmPanel(content, () => { if (okHandle != null) okHandle(); }, () => { if (cancelHandle != null) cancelHandle(); }, showCancel);
    }

    /// <summary>
    /// Joystick snapping from the "RockerControl" setting: 2 snaps to the finger, 1 (the default)
    /// keeps the stick in place; a stored 0 is turned into 1.
    /// </summary>
    protected bool Rocker()
    {
        int value = PlayerPrefs.GetInt("RockerControl", 1);
        if (value == 0)
        {
            PlayerPrefs.SetInt("RockerControl", 1);
        }
        return value == 2;
    }
}
