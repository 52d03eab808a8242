/*
 * Asks for a name and creates a player profile. Each time the panel shows, the input is cleared,
 * and when no profile exists yet Cancel is disabled so a first profile must be made. OK trims the
 * name and rejects an empty or already used one through the message panel; otherwise it adds the
 * player. On a first launch the panel then closes; otherwise it returns to the players list.
 */
using UnityEngine;
using TimeManagerEngine;

namespace TimeManagerEngine
{
    public class NewPlayerPanel : wqWindowCustomClip
    {
        [SerializeField]
        private tk2dSpriteButton cancelButton;
        [SerializeField]
        private tk2dUITextInput nameInput;

        private bool isFirstLaunch;

        protected override void Awake()
        {
            base.Awake();
            // The placeholder text is localized once, in Awake.
            nameInput.emptyDisplayText = LocalizationManager.GetLocalizedString("profiles_dlg_type_here");
        }

        protected override void OnStartShow()
        {
            nameInput.Text = string.Empty;
            // isFirstLaunch records whether there were no profiles when the panel opened, because
            // AddPlayer makes Ids non-empty before OK decides where to go.
            if(Player.Instance.Ids.Count <= 0)
            {
                cancelButton.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
                isFirstLaunch = true;
            }
            else
            {
                cancelButton.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
                isFirstLaunch = false;
            }
            base.OnStartShow();
        }

        public void OnButtonOk_Clicked()
        {
            // Trimming makes a name of only spaces count as empty, and " Hero " is stored as
            // "Hero".
            string name = nameInput.Text.Trim();
            if(!string.IsNullOrEmpty(name))
            {
                // проверяем наличие названия в списке уже созданных профилей
                if(Player.Instance.Ids.Contains(name))
                {
                    GUIPanelsParams.messageTitle = LocalizationManager.GetLocalizedString("profiles_txt_header_error");
                    GUIPanelsParams.messageBody  = LocalizationManager.GetLocalizedString("profiles_dlg_exist");
                    // Both error paths point the message's OK back at this panel so the player can
                    // type again.
                    GUIPanelsParams.OnMessageOk = OnMessageOk_Clicked;
                    MainMenuManager.Instance.windowManager.ChangeWndTo("MessagePanel");
                    return;
                }
                else
                {
                    Player.I.AddPlayer(name);
                }
            }
            else
            {
                GUIPanelsParams.messageTitle = LocalizationManager.GetLocalizedString("profiles_txt_header_error");
                GUIPanelsParams.messageBody  = LocalizationManager.GetLocalizedString("profiles_dlg_name_empty");
                GUIPanelsParams.OnMessageOk = OnMessageOk_Clicked;   
                MainMenuManager.Instance.windowManager.ChangeWndTo("MessagePanel");
                return;
            }
            // если первый запуск игры или нет игроков 
            if(isFirstLaunch)
            {
                MainMenuManager.Instance.windowManager.HideWnd(this);
                isFirstLaunch = false;
            }
            else
                MainMenuManager.Instance.windowManager.ChangeWndTo("PlayersPanel");
        }

        public void OnButtonCancel_Clicked()
        {
            MainMenuManager.Instance.windowManager.ChangeWndTo("PlayersPanel");
        }

        public void OnMessageOk_Clicked()
        {
            MainMenuManager.Instance.windowManager.ChangeWndTo("NewPlayerPanel");
        }
    }
}
