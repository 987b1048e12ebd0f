/*
 * Tracks a tank's health and shows it as a fill fraction on a bar image and, for the player, also
 * on a HUD bar found by scene path.
 */
using BelvoTix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class TankHealth : MonoBehaviour
    {
        private Image uiFillImage;
        public Image fillImage;
        public bool isPlayer;

        [NonSerialized]
        public float m_StartingHealth;
        float m_CurrentHealth;

        public float CurrentHealth
        {
            get
            {
                return m_CurrentHealth;
            }

            set
            {
                // A zero starting value means none was recorded, so the first assignment becomes
                // the maximum: setting 200 then 50 gives fills of 1 and 0.25.
                if (m_StartingHealth == 0)
                {
                    m_StartingHealth = value;
                }

                m_CurrentHealth = value;

                if (isPlayer && uiFillImage)
                {
                    uiFillImage.fillAmount = m_CurrentHealth / m_StartingHealth;
                }

                fillImage.fillAmount = m_CurrentHealth / m_StartingHealth;
            }
        }

        private void Awake()
        {
            // The HUD bar is looked up only for the player; if nothing exists at that path, later
            // updates touch only fillImage.
            if (isPlayer && GameObject.Find("HealthDisplay/Fill Area/HealthFill"))
            {
                uiFillImage = GameObject.Find("HealthDisplay/Fill Area/HealthFill").GetComponent<Image>();

                uiFillImage.fillAmount = 1;
            }

            fillImage.GetComponent<Image>().fillAmount = 1;
        }

        void Update()
        {
        }
    }
}
