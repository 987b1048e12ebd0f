// Stand-in for the Android share plugin com.belvotix.tankbattle2.MyPluginClass (image share to a chat session or timeline).
using UnityEngine;

namespace com.belvotix.tankbattle2
{
    public class MyPluginClass
    {
        // What was shared last (for tests): scene 0 session, 1 timeline; the PNG.
        public static int LastScene;
        public static byte[] LastImage;

        public static MyPluginClass GetInstance(string goName)
        {
            return new MyPluginClass();
        }

        public void ShareImage(int scene, byte[] image, byte[] thumb)
        {
            LastScene = scene;
            LastImage = image;
            Debug.Log("MyPluginClass ShareImage " + scene + " " + image.Length + " bytes");
        }
    }
}
