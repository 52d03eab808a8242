/*
 * Keeps a greeting label in step with the selected profile, showing the localized greeting
 * followed by the id. It updates on Player's event_selectedIdChanged from Awake until OnDestroy,
 * and a null id shows the greeting alone.
 */
using UnityEngine;

namespace TimeManagerEngine
{
    public class WelcomeLabel : MonoBehaviour
    {
        public tk2dTextMesh label;

        #region Unity callback

        private void Awake()
        {
            Player.Instance.event_selectedIdChanged += UpdateLabel;
            UpdateLabel(Player.Instance.SelectedId);
        }

        private void OnDestroy()
        {
            Player.Instance.event_selectedIdChanged -= UpdateLabel;
        }

        #endregion

        private void UpdateLabel(string id)
        {
            string msg = LocalizationManager.GetLocalizedString("title_txt_hello");
            if(id != null) msg += id;
            label.text = msg;
        }
    }
}
