/*
 * Runs the level map scene. It fades in from black, preselects a level and raises
 * OnMapButtonUpdate, which map buttons and decorations subscribe to. Unless Player.I.isGameBought
 * is set, it also sells the full game through StoreManager: OnEnable subscribes to the store
 * events and connects, a successful connection requests products, and the product response enables
 * or disables Buy and Restore. A purchase or restore unlocks levels through OnGameBought, and a
 * dim overlay with an animated sprite covers the screen while a request runs. Leaving fades to
 * black and sets NextScene before loading the Loader scene.
 */
using UnityEngine;
using System;
using System.Collections;
using TimeManagerEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Cyvatix.StoreCore;

namespace TimeManagerEngine
{
    public class MetaMapManager : wqLocalSingletonBehaviour<MetaMapManager>
    {
        public wqWindowManager windowManager;

        [SerializeField]
        private Animation bottomPanelAnim;
        [SerializeField]
        private tk2dSprite shadowScene;

        [SerializeField]
        private GameObject trophyButton;

        /// <summary>
        /// Marker that MapLevelButton places over the selected spot; it is switched on whenever a
        /// level is preselected or the buttons update.
        /// </summary>
        public GameObject selectEffect;

        [Header("Panel Buttons")]

        public tk2dSpriteButton m_BuyButton;
        public tk2dTextMesh m_BuyButtonLabel;
        public tk2dSpriteButton m_RestoreButton;
        public tk2dTextMesh m_RestoreButtonLabel;

        [Header("Loading Animation")]
        public tk2dSprite m_ShadowBack;
        public tk2dSprite m_SpriteAnim;

        private bool m_IsStoreButtonsActive;
        public bool IsStoreButtonsActive
        {
            get { return m_IsStoreButtonsActive; }
        }

        /// <summary>
        /// Inspector event that OnGameBought invokes after every purchase result, success or not.
        /// </summary>
        [SerializeField]
        private UnityEvent m_OnGameBought;
        /// <summary>
        /// Called by ActivateButton with the new state, before m_IsStoreButtonsActive changes.
        /// </summary>
        public System.Action<bool> OnStoreButtonsStateChanged;

        public Color m_DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        #region Unity callbacks

        private void OnEnable()
        {
            // The buttons start disabled and become clickable only once OnProductsResponded
            // reports success.
            ActivateButton(false);
            // Once the game is bought, the store buttons are hidden and no store connection is
            // made.
            if(Player.I.isGameBought)
            {
                if(m_BuyButton)
                {
                    m_BuyButton.gameObject.SetActive(false);
                }
                if(m_RestoreButton)
                {
                    m_RestoreButton.gameObject.SetActive(false);
                }
            }
            else
            {
                StoreManager.Instance.Connected += OnStoreConnected;
                StoreManager.Instance.ProductsResponsed += OnProductsResponded;
                StoreManager.Instance.Purchased += OnProductPurchased;
                StoreManager.Instance.Restored += OnProductsRestored;
                // The static timeout is set before Connect so that it applies to this connection.
                StoreManager.STORE_TIMEOUT = 60;

                StoreManager.Instance.Connect();
            }

            // Preselects the highest reached level if its unlock entry is nonzero; otherwise it
            // selects the level before it and opens UnlockLevelsPanel. For example,
            // MaxAvailableLevel 27 with levelUnlock[26] == 0 selects level 26 and shows the unlock
            // offer.
            if(SceneManager.GetSceneByName("MetaMap") == SceneManager.GetActiveScene())
            {
                // shw select engine to last open level
                if(Player.Instance.levelUnlock[Player.Instance.MaxAvailableLevel - 1] > 0)
                {
                    Player.Instance.CurrentLevel = Player.Instance.MaxAvailableLevel;
                    selectEffect.gameObject.SetActive(true);
                }
                // or previous if level unlock
                else
                {
                    Player.Instance.CurrentLevel = Player.Instance.MaxAvailableLevel - 1;
                    selectEffect.gameObject.SetActive(true);
                    wqSingleWindowManager.Instance.wndManager.ShowWnd("UnlockLevelsPanel");
                }
            }

            if(!ProjectSettings.I.isTrophiesEnabled)
            {
                trophyButton.SetActive(false);
            }
        }

        private void OnDisable()
        {
            // Mirrors the subscriptions made in OnEnable, so a disabled map stops reacting to
            // store results.
            StoreManager.Instance.Connected -= OnStoreConnected;
            StoreManager.Instance.ProductsResponsed -= OnProductsResponded;
            StoreManager.Instance.Purchased -= OnProductPurchased;
            StoreManager.Instance.Restored -= OnProductsRestored;
        }

        private void Start()
        {
            StartCoroutine(FadeIn());
        }
        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region Button life

        public void OpenAchievementsPanel()
        {
            windowManager.ShowWnd("AchievementsPanel");
        }

        public void OpenSettingsPanel()
        {
            windowManager.ShowWnd("SettingsPanel");
        }

        public void MoveToMainMenu()
        {
            windowManager.HideAll();
            StartCoroutine(FadeOut(0));
        }

        public void MoveToGame()
        {
            windowManager.HideAll();
            StartCoroutine(FadeOut(1));
        }

        #endregion

        /// <summary>
        /// Shows the selection effect if needed, then raises OnMapButtonUpdate so every subscribed
        /// button and decoration refreshes; the null check skips the call when nobody is
        /// subscribed.
        /// </summary>
        public void UpdateButtons()
        {
            if(!selectEffect.gameObject.activeSelf)
            {
                selectEffect.gameObject.SetActive(true);
            }
            if(OnMapButtonUpdate != null)
                OnMapButtonUpdate();
        }

        #region Coroutines

        private IEnumerator FadeIn()
        {
            // Without an overlay sprite the fade is skipped.
            if(shadowScene == null) yield break;

            Color col = new Color(0, 0, 0, 1);
            shadowScene.color = col;
            shadowScene.gameObject.SetActive(true);

            bottomPanelAnim.Play("bottom_panel_show");

            // Holds full black for 0.1 s, then fades at 1.5 alpha per second, about 0.67 s.
            yield return new WaitForSeconds(0.1f);

            while(col.a > 0)
            {
                shadowScene.color = col;
                col.a = Mathf.Max(0, col.a - 1.5f * Time.deltaTime);
                yield return 0;
            }
            shadowScene.gameObject.SetActive(false);
        }

        /// <summary>
        /// mode 0 returns to the main menu; any other value goes on to gameplay.
        /// </summary>
        private IEnumerator FadeOut(int mode) // 0 - main menu, 1 - game
        {
			Color col = new Color(0,0,0,0);
            shadowScene.gameObject.SetActive(true);

            bottomPanelAnim.Play("bottom_panel_hide");

            while(col.a < 1)
            {
                shadowScene.color = col;
                // Alpha rises 2 per second, so the screen is black after about 0.5 s.
                col.a = Mathf.Min(1, col.a + 2f * Time.deltaTime);
                yield return 0;
            }
            
            if(mode == 0) // back to main menu
			    Player.I.NextScene = "MainMenu";
            else
            {
                // "Comics06" is queued only while comicsShowed[5] is 0 and CurrentLevel is above
                // 49.
                if(Player.I.comicsShowed[5] == 0 && Player.I.CurrentLevel > 49)
                    Player.I.NextScene = "Comics06";
                else
			        Player.I.NextScene = "Game_temp";
            }

			SceneManager.LoadScene("Loader");
        }
        #endregion

        /// <summary>
        /// Handlers take no arguments; the shown subscribers read what they need from Player.
        /// </summary>
        public delegate void LevelsDataChanged();

        public event LevelsDataChanged OnMapButtonUpdate;

        #region Store

        private void OnStoreConnected(object sender, Cyvatix.Core.ResultEventArgs e)
        {
            // A failed connection keeps the store buttons disabled; on success the products must
            // arrive before the buttons are enabled.
            if(e.Success)
            {
                StoreManager.Instance.RequestProducts();
            }
            else
                ActivateButton(false);
        }

        private void OnProductsResponded(object sender, StoreResponceProductsEventArgs e)
        {
            ActivateButton(e.IsSuccess);
        }

        private void OnProductPurchased(object sender, StorePurchaseResultArgs e)
        {
            // A null Product marks a failed purchase. The bought ID must match the one
            // OnButtonBuy_Clicked picks for the current progress: above level 26 only
            // "BuyFullGameSecond" counts, otherwise only "BuyFullGame". A mismatch calls
            // OnGameBought(false).
            if(e.Product != null)
            {
                if(Player.I.MaxAvailableLevel > 26)
                {
                    OnGameBought(e.Product.ID == "BuyFullGameSecond");
                }
                else
                {
                    OnGameBought(e.Product.ID == "BuyFullGame");
                }
                Debug.LogError("Product purchased");
            }
            else
            {
                Debug.LogError("Product purchase fail");
                // StopAllCoroutines stops a ShowLoading that is still fading in, so HideLoading
                // doesn't fight it over the overlay alpha; it also stops every other coroutine on
                // this component, the scene fades included.
                StopAllCoroutines();
                StartCoroutine(HideLoading());
            }
        }

        private void OnProductsRestored(object sender, Cyvatix.Core.ResultEventArgs e)
        {
            var products = StoreManager.Instance.Products;

            Debug.LogError("e.Success: " + e.Success +
                " : " + (products == null));

            // Either product ID marks the game as bought; when both are owned, OnGameBought runs
            // once for each.
            if(e.Success && products != null)
            {
                foreach(var product in products)
                {
                    Debug.LogError(product.ID + " -- " + product.IsBought);
                    if(product.ID == "BuyFullGame" && product.IsBought)
                    {
                        OnGameBought(true);
                        Debug.Log("Restore products success!");
                    }
                    if(product.ID == "BuyFullGameSecond" && product.IsBought)
                    {
                        OnGameBought(true);
                        Debug.Log("Restore products success!");
                    }
                }
            }
            else
            {
                Debug.LogError("Restore products failed!");
            }

            // The overlay is hidden after every restore result; each OnGameBought call has already
            // restarted HideLoading, and this restarts it once more.
            StopAllCoroutines();
            StartCoroutine(HideLoading());
        }

        #endregion

        #region Panel buttons

        /// <summary>
        /// Listeners are notified first, so reading IsStoreButtonsActive inside
        /// OnStoreButtonsStateChanged still returns the previous state. Each reference goes through
        /// Unity's object truth test, so an unassigned button or label is skipped.
        /// </summary>
        public void ActivateButton(bool _activate)
        {
            if(OnStoreButtonsStateChanged != null)
                OnStoreButtonsStateChanged(_activate);

            m_IsStoreButtonsActive = _activate;

            if(_activate)
            {
                if(m_BuyButtonLabel)
                {
                    m_BuyButtonLabel.color = Color.white;
                    m_BuyButtonLabel.Commit();
                }

                if(m_RestoreButtonLabel)
                {
                    m_RestoreButtonLabel.color = Color.white;
                    m_RestoreButtonLabel.Commit();
                }

                if(m_BuyButton)
                {
                    m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
                }

                if(m_RestoreButton)
                {
                    m_RestoreButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
                }
            }
            else
            {
                if(m_BuyButtonLabel)
                {
                    m_BuyButtonLabel.color = m_DisabledColor;
                    m_BuyButtonLabel.Commit();
                }

                if(m_RestoreButtonLabel)
                {
                    m_RestoreButtonLabel.color = m_DisabledColor;
                    m_RestoreButtonLabel.Commit();
                }

                if(m_BuyButton)
                {
                    m_BuyButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
                }

                if(m_RestoreButton)
                {
                    m_RestoreButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
                }
            }
        }

        public void OnButtonBuy_Clicked()
        {
            // The product offered depends on progress: MaxAvailableLevel above 26 buys
            // "BuyFullGameSecond", otherwise "BuyFullGame". OnProductPurchased applies the same
            // test to the result.
            if(Player.I.MaxAvailableLevel > 26)
            {
                StoreManager.Instance.PurchaseProduct("BuyFullGameSecond");
            }
            else
            {
                StoreManager.Instance.PurchaseProduct("BuyFullGame");
            }

            // The overlay appears right after the request; the purchase result handlers fade it
            // out again.
            StartCoroutine(ShowLoading());
        }

        public void OnGameBought(bool _result)
        {
            if(_result)
            {
                Debug.Log("Game was bought!");
                // Unlocks the first 49 levelUnlock entries, then UpdateButtons redraws the map
                // before the data is saved.
                for(int i = 0; i < 49; i++)
                {
                    Player.I.levelUnlock[i] = 1;
                }
                UpdateButtons();
                Player.I.Save();
                // OnEnable checks isGameBought on later visits and skips the store entirely.
                Player.I.isGameBought = true;
                PlayerProfile.I.Save();
                // Both store buttons must be assigned, since they are used here without a null
                // check.
                m_BuyButton.gameObject.SetActive(false);
                m_RestoreButton.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("Game wasn't bought!");
            }
            // Runs for both results: the unlock offer closes, m_OnGameBought fires and the overlay
            // fades out.
            wqSingleWindowManager.Instance.wndManager.HideWnd("UnlockLevelsPanel");
            m_OnGameBought.Invoke();
            StopAllCoroutines();
            StartCoroutine(HideLoading());
        }

        public void OnButtonRestore_Clicked()
        {
            // The result arrives in OnProductsRestored, which hides the overlay afterwards.
            StoreManager.Instance.RestorePurchases();
            StartCoroutine(ShowLoading());
        }

        #endregion

        #region Loading

        /// <summary>
        /// Fades in at 2 per second, about 0.5 s; the backdrop's alpha stays at half the sprite's,
        /// so it nears 0.5 while the sprite nears 1.
        /// </summary>
        private IEnumerator ShowLoading()
        {
            float col = 0f;
            m_ShadowBack.gameObject.SetActive(true);
            m_SpriteAnim.gameObject.SetActive(true);

            while(col < 1f)
            {
                m_ShadowBack.alpha = col / 2f;
                m_SpriteAnim.alpha = col;
                col = Mathf.Min(1, col + 2f * Time.deltaTime);
                yield return 0;
            }
        }

        /// <summary>
        /// Fades out from full at 1.5 per second, about 0.67 s, then deactivates both objects.
        /// </summary>
        private IEnumerator HideLoading()
        {
            float col = 1f;

            while(col > 0f)
            {
                m_ShadowBack.alpha = col / 2f;
                m_SpriteAnim.alpha = col;
                col = Mathf.Max(0, col - 1.5f * Time.deltaTime);
                yield return 0;
            }
            m_ShadowBack.gameObject.SetActive(false);
            m_SpriteAnim.gameObject.SetActive(false);
        }

        #endregion
    }
}
