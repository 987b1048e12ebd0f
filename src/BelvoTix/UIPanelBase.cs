/*
 * Base for UI panels. Show activates the panel, stops camera movement and can play a punch-scale
 * tween; Hide deactivates it and allows camera movement again, and both play the same UI sound.
 * When CanBeClose is set, Start wires a child named CloseButton to Hide.
 */
using UnityEngine;
using DG.Tweening;

namespace BelvoTix
{
    public class UIPanelBase : MonoBehaviourBase
    {

        public bool CanBeClose = false;

        private CanvasGroup canvasGroup;
        private bool isShown = false;

        /// <summary>
        /// True while the punch tween runs; it stops repeated Show calls from starting a second
        /// tween.
        /// </summary>
        private bool isShowing = false;

        // Use this for initialization
        void Start()
        {
            isShowing = false;

            if (CanBeClose)
            {
                Transform t = this.transform.Find("CloseButton");
                if (t != null)
                {
                    var btn = t.GetComponent<UnityEngine.UI.Button>();
                    if (btn != null)
                    {
                        btn.onClick.AddListener(() => { Hide(true); });
                    }
                }

                
            }

        }

        // Update is called once per frame
        void Update()
        {
        }

        virtual public void Show(bool useAnimation = true)
        {
            CameraManager camManager = Camera.main.GetComponent<CameraManager>();
            if (camManager != null)
            {
                camManager.NeedCameraMove = false;
            }

            gameObject.SetActive(true);
            if (useAnimation)
            {
                if (!isShowing)
                {
                    isShowing = true;

                    // DOTween punch with a scale offset of 0.1 on X and Y, lasting 0.5 seconds,
                    // with 3 vibrations and elasticity 1; the flag clears when the tween
                    // completes.
                    this.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0f), 0.5f, 3, 1f).OnComplete(() => {
                        isShowing = false;
                    });
                }
            }

            isShown = true;

            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// useAnimation is not read here; the panel deactivates at once either way. Any object at
        /// UI/CloudPanel is hidden too.
        /// </summary>
        public void Hide(bool useAnimation = false)
        {
            GameObject cloudPanel = GameObject.Find("UI/CloudPanel");
            if (cloudPanel != null)
            {
                cloudPanel.SetActive(false);
            }

            CameraManager camManager = Camera.main.GetComponent<CameraManager>();
            if (camManager != null)
            {
                camManager.NeedCameraMove = true;
            }

            gameObject.SetActive(false);

            playSoundEffect("sound-ui-opera");
        }

        public void CloseAdvertisement()
        {
            AdsMain.CloseAdvertising(AdvertisementType.横幅);
        }

        private void resetShowing()
        {
            isShowing = false;
        }
    }
}
