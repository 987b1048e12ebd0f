// Stand-in for Unity's audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): silent, keeps state and play time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { } // stand-in only: blank placeholder made by Resources.Load
        public float length { get { return 0f; } } // blank placeholders hold no samples
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time < startTime + clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixer() { } // stand-in only: the scene table gives the mixer asset
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }
}
