/*
 * Runs the main menu scene. On start it adapts the layout to the platform, starts the menu music,
 * fades in from black and then makes sure a player profile exists. Buttons open panels through
 * windowManager. Leaving for the map hides every window and fades to black, then picks the next
 * scene and loads the Loader scene. Quitting goes through a confirm panel that gets its texts and
 * callbacks from static GUIPanelsParams fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TimeManagerEngine;

namespace TimeManagerEngine
{
	public class MainMenuManager : wqLocalSingletonBehaviour<MainMenuManager> 
	{
		public wqWindowManager windowManager;

		[SerializeField]
		private Animation bottomPanelAnim;
		[SerializeField]
		private tk2dSprite shadowScene;

		[SerializeField]
		private GameObject exitButton;
		[SerializeField]
		private GameObject trophyButton;
		[SerializeField]
		private GameObject welcomeLabel;
		[SerializeField]
		private GameObject profilesButton;
		[SerializeField]
		private GameObject gameNameText;

		#region Unity callback

		private void Start()
		{
			// On Android and iPhone the greeting and the profile switcher are hidden, and FadeIn
			// creates a default profile instead of asking for a name.
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				welcomeLabel.SetActive(false);
				profilesButton.SetActive(false);
			}

			StartCoroutine(FadeIn());

			AudioManager.I.PlayMusic(AudioClipId.music_main_menu);

            if(!ProjectSettings.I.isTrophiesEnabled)
            {
                trophyButton.SetActive(false);
            }

			// gameNameText is optional in the scene; the other references are used without a null
			// check.
			if(gameNameText != null)
			{
				gameNameText.SetActive(ProjectSettings.I.showLocalizedGameName);
			}
		}

		#endregion

		#region Button life

		public void OpenPlayerPanel()
		{
			windowManager.ShowWnd("PlayersPanel", true, false);
		}

	    public void OpenAchievementsPanel()
	    {
            windowManager.ShowWnd("AchievementsPanel", true, false);
	    }

		public void OpenSettingsPanel()
		{
			windowManager.ShowWnd("SettingsPanel", true, false);
		}

		public void MoveToMap()
		{
			windowManager.HideAll();
			StartCoroutine(FadeOut(0));
		}

		public void OnButtonQuit_Click()
		{
			// The texts and both callbacks go into the shared static fields before the confirm
			// panel opens.
			GUIPanelsParams.confirmTitle = LocalizationManager.GetLocalizedString("title_txt_exit_header");
			GUIPanelsParams.confirmBody	= LocalizationManager.GetLocalizedString("title_dlg_exit_confirm");
			GUIPanelsParams.OnConfirmYes = OnQuitConfirmYes_Clicked;
			GUIPanelsParams.OnConfirmNo  = OnQuitConfirmNo_Clicked;
			windowManager.ChangeWndTo("ConfirmPanel");
		}

		private void OnQuitConfirmYes_Clicked()
		{
			windowManager.HideWnd("ConfirmPanel");
            // Progress is saved before Application.Quit so it is written first.
            Player.Instance.Save();
			Application.Quit();
		}

		private void OnQuitConfirmNo_Clicked()
		{
			windowManager.HideWnd("ConfirmPanel");
		}

		#endregion

		private IEnumerator FadeIn()
		{
			Color col = new Color(0,0,0,1);
			shadowScene.color = col;
			shadowScene.gameObject.SetActive(true);

			bottomPanelAnim.Play("bottom_panel_show");

			while(col.a > 0)
            {
                shadowScene.color = col;
				// Alpha drops 1.5 per second, so the overlay clears in about 0.67 s; Mathf.Max
				// pins it at exactly 0 so the loop ends.
				col.a = Mathf.Max(0, col.a - 1.5f * Time.deltaTime);
				yield return 0;
			}
			shadowScene.gameObject.SetActive(false);

            // first start setup
            if(string.IsNullOrEmpty(Player.Instance.SelectedId))
            {
                // An empty SelectedId means no profile is chosen yet, as on a first launch.
                if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
				    Player.I.AddPlayer("Player");
                }
                else
                {
				    windowManager.ShowWnd("NewPlayerPanel");
                }
            }
		}

		private IEnumerator FadeOut(int mode)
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
            // The first comic is queued only while MaxAvailableLevel is 1 and comicsShowed[0] is
            // still 0; setting the flag and saving stops it from playing on later trips to the
            // map.
            if(Player.I.MaxAvailableLevel == 1 && Player.I.comicsShowed[0] == 0)
            {
                Player.I.NextScene = "Comics01";
                Player.I.comicsShowed[0] = 1;
                Player.I.Save();
            }
            else
            {
                Player.I.NextScene = "MetaMap";
            }
			
			// NextScene is set before the Loader scene is loaded.
			Application.LoadLevel("Loader");
		}
	}
}
