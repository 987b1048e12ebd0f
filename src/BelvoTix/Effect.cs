/*
 * Plays every child particle system as soon as the object wakes. When auto-destroy is on, it
 * removes the object once the longest child particle duration or audio clip length has passed.
 */
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// Effect 组件，用于处理特效表现。
    /// </summary>
    public class Effect : MonoBehaviour
    {
        [SerializeField]
        protected bool m_AutoDestroy;

        public void Awake()
        {
            float effectDuration = 0F;

            ParticleSystem[] particleSystems = this.GetComponentsInChildren<ParticleSystem>();
            if (particleSystems != null)
            {
                for (int i = 0; i < particleSystems.Length; ++i)
                {
                    ParticleSystem ps = particleSystems[i];
                    ps.Play();

                    ParticleSystem.MainModule module = ps.main;
                    effectDuration = Mathf.Max(module.duration, effectDuration);
                }
            }

            AudioSource[] audioSources = this.GetComponentsInChildren<AudioSource>();
            if (audioSources != null)
            {
                for (int i = 0; i < audioSources.Length; ++i)
                {
                    AudioSource source = audioSources[i];
                    // Audio sources are not started here; only their clip lengths extend the
                    // lifetime, and sources without a clip are skipped.
                    if (source.clip != null)
                        effectDuration = Mathf.Max(effectDuration, source.clip.length);
                }
            }

            // Example: particles lasting 1.5 s and 2 s with a 3.2 s clip give a 3.2 s delay; with
            // no children found the delay is 0.
            if (m_AutoDestroy)
                GameObject.Destroy(this.gameObject, effectDuration);
        }
    }

}
