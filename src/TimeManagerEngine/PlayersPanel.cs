/*
 * Lists player profiles and lets the player pick, create or delete one. Each show refills a fixed
 * set of label slots from Player.Instance.Ids, frames the selected profile and sets New and Delete
 * by the profile count. A click selects a profile by its label text, found through a map built in
 * Start from each label's tk2dUIItem. Deletion goes through the confirm panel, which gets its
 * texts and callbacks from the static GUIPanelsParams fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TimeManagerEngine;

namespace TimeManagerEngine
{
    public class PlayersPanel : wqWindowCustomClip
    {
        /// <summary>
        /// Label slots in display order; elementsBorders must line up with them index for index.
        /// </summary>
        public List <tk2dTextMesh> playersElements;
        public List <GameObject> elementsBorders;

        [SerializeField]
        private tk2dSpriteButton buttonNew;
        [SerializeField]
        private tk2dSpriteButton buttonDelete;

        /// <summary>
        /// Keyed by each label's tk2dUIItem so a click finds its label; a label without that
        /// component gives a null key, and Dictionary.Add throws on it.
        /// </summary>
        private Dictionary <tk2dUIItem, tk2dTextMesh> cachedPlayerLabels;

        #region Unity callback

        private void Start()
        {
            //  кешируем список элементов 
            cachedPlayerLabels = new Dictionary<tk2dUIItem, tk2dTextMesh>();
            foreach(tk2dTextMesh item in playersElements)
            {
                cachedPlayerLabels.Add(item.GetComponent<tk2dUIItem>(), item);
            }
        }

        #endregion

        #region wqWindowCustomClip methods

        protected override void OnStartShow()
        {
			base.OnStartShow();
            UpdateList();
            UpdateButtons();
        }



        #endregion

        #region Inner workflow

        private void UpdateList()
        {
            // делаем все неактивным
            for(int i = 0; i < playersElements.Count; i++)
            {
                // Every slot is hidden first, so slots left over from a longer list, for example
                // after a delete, don't stay visible.
                playersElements[i].gameObject.SetActive(false);
            }
            // выводим список
			int index = 0;
            foreach(string id in Player.Instance.Ids)
            {
				if(index < Player.Instance.Ids.Count)
                {
					playersElements[index].gameObject.SetActive(true);
					playersElements[index].text = id;
					// Only the slot whose text equals SelectedId shows its border. Slots fill in
					// Ids order, so there must be no more ids than playersElements; UpdateButtons
					// disables New once there are 6 profiles.
					elementsBorders[index].SetActive(playersElements[index].text.Equals(Player.Instance.SelectedId));
                }
                else
                {
					playersElements[index].gameObject.SetActive(false);
                }
				index++;
            }
        }

        private void UpdateButtons()
        {
            if(Player.Instance.Ids.Count >= 6)
            {
                buttonNew.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
            }
            else
            {
                buttonNew.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
            }
            // With one profile or none, Delete is disabled, and OnButtonDelete_Clicked checks
            // again, so the last profile can't be removed.
            if(Player.Instance.Ids.Count <= 1)
            {
                buttonDelete.ButtonState = tk2dSpriteButton.eButtonState.kDisabled;
            }
            else
            {
                buttonDelete.ButtonState = tk2dSpriteButton.eButtonState.kNormal;
            }
        }

        #endregion

        #region Callback

        public void OnPlayerElement_Clicked(tk2dUIItem item)
        {
            // Clicking the profile that is already selected does nothing; otherwise UpdateList
            // moves the border after selecting.
            if(Player.Instance.SelectedId.Equals(cachedPlayerLabels[item].text))
                return;
            Player.I.SelectPlayer(cachedPlayerLabels[item].text);
            UpdateList();
        }

        public void OnButtonOk_Clicked()
        {
            // Saves before closing so the chosen profile is kept.
            Player.Instance.Save();
            wqSingleWindowManager.Instance.wndManager.HideWnd(this);
        }

        public void OnButtonCreate_Clicked()
        {
            wqSingleWindowManager.Instance.wndManager.ChangeWndTo("NewPlayerPanel");
        }

        public void OnButtonDelete_Clicked()
        {
            if(Player.Instance.Ids.Count == 1) return;
            // иначе - подтверждаем удаление
            GUIPanelsParams.confirmTitle = LocalizationManager.GetLocalizedString("profiles_txt_header_delete_player");
            // string.Format puts the selected profile's name into the localized confirmation text.
            GUIPanelsParams.confirmBody  = string.Format(LocalizationManager.GetLocalizedString("profiles_dlg_delete_confirm"), Player.Instance.SelectedId);
            GUIPanelsParams.OnConfirmYes = OnDeleteConfirm_Yes;
            GUIPanelsParams.OnConfirmNo  = OnDeleteConfirm_No;         
            wqSingleWindowManager.Instance.wndManager.ChangeWndTo("ConfirmPanel");
        }

        public void OnDeleteConfirm_Yes()
        {
            // Returns to this panel, deletes, then refreshes the slots and buttons for the new
            // count.
            wqSingleWindowManager.Instance.wndManager.ChangeWndTo("PlayersPanel");
            Player.I.DeletePlayer();
            UpdateList();
            UpdateButtons();
        }

        public void OnDeleteConfirm_No()
        {
            wqSingleWindowManager.Instance.wndManager.ChangeWndTo("PlayersPanel");
        }
        #endregion
    }
}
