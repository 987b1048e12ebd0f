// Stands in for Tanks.Effects.DamageOutlineFlash of the Unity Tanks sample: tints the tank's renderers briefly when it is hit.
using UnityEngine;

namespace Tanks.Effects
{
    public class DamageOutlineFlash : MonoBehaviour
    {
        public Color m_FlashColour = Color.red;
        public float m_FlashDuration = 0.2f;

        Renderer[] renderers;
        Color[] colours;
        float flashEnd;

        public void StartDamageFlash()
        {
            if (renderers == null)
            {
                renderers = GetComponentsInChildren<Renderer>();
                colours = new Color[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    colours[i] = renderers[i].material.color;
                    renderers[i].material.color = m_FlashColour;
                }
            }
            flashEnd = Time.time + m_FlashDuration;
        }

        void Update()
        {
            if (renderers != null && Time.time >= flashEnd)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        renderers[i].material.color = colours[i];
                    }
                }
                renderers = null;
            }
        }
    }
}
