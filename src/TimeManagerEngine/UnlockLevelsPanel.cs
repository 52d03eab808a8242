/*
 * A window that unlocks the next level, either through a purchase handled by MetaMapManager or by
 * watching a rewarded video. Showing it subscribes to store button changes, puts the video button
 * into a disabled loading animation and polls AdManager until a video is ready. A video click
 * deactivates the AudioManager object, subscribes to OnVideoResult and requests the video. The
 * result handler then unsubscribes and reactivates audio; on success it unlocks and selects the
 * highest available level, refreshes its map button and hides the panel. Hiding reactivates audio,
 * saves Player and PlayerProfile, refreshes map buttons and unsubscribes from store changes.
 */
namespace TimeManagerEngine
{
    using System.Collections;
    using UnityEngine;
    using Cyvatix.Ad;
    using Cyvatix.Core;

    public class UnlockLevelsPanel : wqWindowCustomClip
    {
        #region Public params
        public bool VideoButtonDirty { get; set; }

        public bool VideoButtonActive { get; set; }

        [Header("Panel Labels")]
        public tk2dTextMesh unlockLevelsLabel;
        public tk2dTextMesh noAdvertisementLabel;
        public tk2dTextMesh noInternetLabel;

        [Header("Panel Buttons")]
        public tk2dSpriteButton m_BuyButton;
        public tk2dSpriteAnimator m_BuyAnim;
        public tk2dTextMesh m_BuyLabel;

        public tk2dSpriteButton m_PlayButton;
        public tk2dSpriteAnimator m_PlayAnim;
        public tk2dSprite m_PlayIcon;

        [Header("Loading Animation")]
        public tk2dSprite m_ShadowBack;
        public tk2dSprite m_SpriteAnim;
        public Color m_DisabledColor = new Color(.5f, .5f, .5f, 1f);
        #endregion

        #region CONST
        /// <summary>
        /// One alias drives the readiness poll, the ShowVideo request and the filter in
        /// OnVideoShowResult, so changing it in the inspector changes all three.
        /// </summary>
        [SerializeField] private string _videoAlias = "Videos";
        #endregion

        void Start()
        {
            // Starts polling when the component first starts; OnStartShow starts another poll on
            // each show.
            StartCoroutine(CheckRoutine());
        }

        /// <summary>
        /// Polls once per second until the video ad for _videoAlias is ready, then enables the
        /// video button; it never times out, so it runs while the panel is shown if no video ever
        /// loads.
        /// </summary>
        IEnumerator CheckRoutine()
        {
            AdManager manager = AdManager.Instance;
            bool ready = false;
            while(!ready)
            {
                ready = manager.IsVideoReady(_videoAlias);
                // The wait follows every poll, including the successful one, so the button turns
                // on up to a second after the video becomes ready.
                yield return new WaitForSeconds(1f);
            }
            ChangeVideoButtonState(true);
        }

        protected override void OnStartShow()
        {
            // MetaMapManager may not be initialised yet. When it is, the direct call sets the buy
            // button from its current state before any change event arrives.
            if (wqLocalSingletonBehaviour<MetaMapManager>.Inited)
            {
                wqLocalSingletonBehaviour<MetaMapManager>.I.OnStoreButtonsStateChanged += ChangeBuyButtonState;
                ChangeBuyButtonState(wqLocalSingletonBehaviour<MetaMapManager>.I.IsStoreButtonsActive);
            }
            // Resets the video button to its disabled loading look on every show, and checks again:
            // hiding the panel stopped the last check.
            ChangeVideoButtonState(false);
            StartCoroutine(CheckRoutine());
            base.OnStartShow();           
        }

        private void OnVideoShowed(object sender, ResultEventArgs e)
        {
            wqGlobalSingletonBehaviour<AudioManager>.I.gameObject.SetActive(true);
            if (e.Success)
            {
                OnVideoWatched();
            }
            else
            {
                this.unlockLevelsLabel.text = e.Message;
            }
        }

        protected override void OnStartHide()
        {
            wqGlobalSingletonBehaviour<AudioManager>.I.gameObject.SetActive(true);
            // Player holds levelUnlock and CurrentLevel, which a successful video changes, so
            // saving here keeps that unlock.
            Player.I.Save();
            PlayerProfile.I.Save();
            wqLocalSingletonBehaviour<MetaMapManager>.I.UpdateButtons();

            if (wqLocalSingletonBehaviour<MetaMapManager>.Inited)
            {
                // Matches the subscription made in OnStartShow, so a hidden panel stops following
                // store button changes.
                wqLocalSingletonBehaviour<MetaMapManager>.I.OnStoreButtonsStateChanged -= ChangeBuyButtonState;
            }

            base.OnStartHide();
        }

        /// <summary>
        /// Gives the same visual result as ChangeBuyButtonState: true shows the label and enables
        /// the button, while false plays the animation from frame 3 and disables the button.
        /// </summary>
        public void OnProductsDataResult(bool _result)
        {
            if (_result)
            {
                m_BuyAnim.Stop();
                m_BuyAnim.gameObject.SetActive(false);
                m_BuyLabel.gameObject.SetActive(true);
                m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
            }
            else
            {
                m_BuyLabel.gameObject.SetActive(false);
                m_BuyAnim.gameObject.SetActive(true);
                m_BuyAnim.SetFrame(3);
                m_BuyAnim.Play();
                m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
            }
        }

        public void OnButtonVideo_Clicked()
        {
            // Audio is silenced by deactivating the AudioManager object. OnVideoShowResult
            // reactivates it when the result arrives, and OnStartHide does so when the panel
            // hides.
            wqGlobalSingletonBehaviour<AudioManager>.I.gameObject.SetActive(false);
            // Attached before ShowVideo, which may answer at once, and detached by the result.
            AdManager.Instance.OnVideoResult += OnVideoShowResult;
            AdManager.Instance.ShowVideo(_videoAlias);
        }

        public void OnButtonBuy_Clicked()
        {
            // The purchase itself is handled by MetaMapManager, called here without an Inited
            // check.
            wqLocalSingletonBehaviour<MetaMapManager>.I.OnButtonBuy_Clicked();
        }

        public void OnButtonClose_Clicked()
        {
            wqLocalSingletonBehaviour<wqSingleWindowManager>.Instance.wndManager.HideWnd(this);
        }

        public void OnVideoWatched()
        {            
            // The entry written is MaxAvailableLevel - 1, so a maximum of 7 sets levelUnlock[6].
            // At 50 or more nothing is written, yet CurrentLevel still moves to the maximum.
            if (Player.I.MaxAvailableLevel <= 49)
            {
                Player.I.levelUnlock[Player.I.MaxAvailableLevel - 1] = 1;
            }
            Player.I.CurrentLevel = Player.I.MaxAvailableLevel;

            // FindObjectsOfType returns only active objects, and only the button whose levelNum
            // equals the new current level is refreshed.
            MapLevelButton[] btns = FindObjectsOfType<MapLevelButton>();
            if (btns != null && btns.Length > 0)
            {
                for (int i = 0; i < btns.Length; i++)
                {
                    if (Player.I.CurrentLevel == btns[i].levelNum)
                    {
                        btns[i].HandleOnMapButtonUpdate();
                    }
                }
            }
            // Hides by passing this panel, while OnVideoShowResult hides by window name.
            wqLocalSingletonBehaviour<wqSingleWindowManager>.Instance.wndManager.HideWnd(this);
        }

        #region Button State Changing
        public void ChangeVideoButtonState(bool _active)
        {
            // Returns with no change when any of the three references is unassigned.
            if (m_PlayIcon == null || m_PlayAnim == null || m_PlayButton == null)
            {
                return;
            }
            if (_active)
            {
                m_PlayIcon.gameObject.SetActive(true);
                m_PlayAnim.Stop();
                m_PlayAnim.gameObject.SetActive(false);
                m_PlayButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
            }
            else
            {
                m_PlayIcon.gameObject.SetActive(false);
                m_PlayAnim.gameObject.SetActive(true);
                m_PlayAnim.SetFrame(5);
                m_PlayAnim.Play();
                m_PlayButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
            }
        }

        private void ChangeBuyButtonState(bool _active)
        {
            if (_active)
            {
                m_BuyLabel.gameObject.SetActive(true);
                m_BuyAnim.Stop();
                m_BuyAnim.gameObject.SetActive(false);
                m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
            }
            else
            {
                m_BuyLabel.gameObject.SetActive(false);
                m_BuyAnim.gameObject.SetActive(true);
                m_BuyAnim.SetFrame(3);
                m_BuyAnim.Play();
                m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
            }
        }
        private void OnVideoShowResult(AdResult result)
        {
            // Results for other aliases are ignored and leave the handler attached, so it keeps
            // waiting until its own alias reports.
            if(result.Alias != _videoAlias)
            {
                return;
            }            
            AdManager.Instance.OnVideoResult -= OnVideoShowResult;
            wqGlobalSingletonBehaviour<AudioManager>.I.gameObject.SetActive(true);
            // Any other result only logs: nothing is unlocked and the panel stays open, with audio
            // already back on.
            if (result.Result == Cyvatix.Ad.ShowResult.Success)
            {
                Debug.Log("Video show success");
                // These are the same unlock steps as in OnVideoWatched, so the levelUnlock entry
                // is written only up to level 49.
                if (Player.I.MaxAvailableLevel <= 49)
                {
                    Player.I.levelUnlock[Player.I.MaxAvailableLevel - 1] = 1;
                }
                Player.I.CurrentLevel = Player.I.MaxAvailableLevel;

                MapLevelButton[] btns = FindObjectsOfType<MapLevelButton>();
                if (btns != null && btns.Length > 0)
                {
                    for (int i = 0; i < btns.Length; i++)
                    {
                        if (Player.I.CurrentLevel == btns[i].levelNum)
                        {
                            btns[i].HandleOnMapButtonUpdate();
                        }
                    }
                }
                // Closes by window name rather than by this reference.
                wqLocalSingletonBehaviour<wqSingleWindowManager>.Instance.wndManager.HideWnd("UnlockLevelsPanel");
            }
            else
            {
                Debug.Log("Video show not success");
            }
        }
        #endregion
    }
}
