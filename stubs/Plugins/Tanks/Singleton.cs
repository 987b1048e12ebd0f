// Stands in for Tanks.Utilities.Singleton<T> of the Unity Tanks sample: one scene instance reachable as s_Instance.
using UnityEngine;

namespace Tanks.Utilities
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T instance;

        public static T s_Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Object.FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
