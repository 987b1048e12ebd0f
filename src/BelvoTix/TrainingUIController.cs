/*
 * Handles the training scene's HUD. Start applies the joystick snap setting from Rocker, sets the
 * training title and shows the first mission hand. The public methods open settings, return to
 * Main, or hide and show mission hands by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RangerNet;

namespace BelvoTix
{
    public class TrainingUIController : MonoBehaviourBase
    {
        public List<GameObject> missionHands = new List<GameObject>();

        public SceneFader sceneFader;

        private ControllerBase cb;

        public GameObject setPanel;

        public Text txtTitle;

        public CnControls.SimpleJoystick sj;

        private void Start()
        {
            // Rocker decides whether the joystick snaps to the finger.
            this.sj.GetComponent<CnControls.SimpleJoystick>().SnapsToFinger = Rocker();

            txtTitle.text = GameData.getText("38");

            // Shows index 0, so missionHands must hold at least one entry.
            ShowMissionHand(0);

            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
            }
        }

        public void CancelButtonClick()
        {
            RangerNetwork.player.SetScore(0);
            this.sceneFader.FadeTo("Main");
        }

        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        /// <summary>
        /// Clears the title and hides every mission hand at once.
        /// </summary>
        public void ClealMissionComplete()
        {
            txtTitle.text = string.Empty;
            foreach (var item in missionHands)
            {
                item.SetActive(false);
            }
        }

        public void ShowMissionHand(int missionIndex)
        {
            // A missionIndex outside missionHands throws ArgumentOutOfRangeException.
            missionHands[missionIndex].SetActive(true);
        }
    }
}
