/*
 * Fills the panel with the confirm texts set in GUIPanelsParams on each open and forwards Yes and
 * No clicks to the callbacks set there.
 */
using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Yes/No question; its texts and answers come from GUIPanelsParams.
	/// </summary>
	public class ConfirmPanel : wqWindowCustomClip
	{
		public tk2dTextMesh titleLabel;
		public tk2dTextMesh bodyLabel;

		protected override void OnStartShow()
		{
			// Texts are read anew on every show, so set them in GUIPanelsParams before showing the
			// panel.
			titleLabel.text = GUIPanelsParams.confirmTitle;
			bodyLabel.text = GUIPanelsParams.confirmBody;
			base.OnStartShow();
		}

		public void OnButtonYes_Clicked()
		{
			if(GUIPanelsParams.OnConfirmYes != null)
				GUIPanelsParams.OnConfirmYes();
		}

		public void OnButtonNo_Clicked()
		{
			if(GUIPanelsParams.OnConfirmNo != null)
				GUIPanelsParams.OnConfirmNo();
		}
	}
}
