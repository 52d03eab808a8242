using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Message with an Ok button; its texts and answer come from GUIPanelsParams.
	/// </summary>
	public class MessagePanel : wqWindowCustomClip
	{
		public tk2dTextMesh titleLabel;
		public tk2dTextMesh bodyLabel;

		protected override void OnStartShow()
		{
			titleLabel.text = GUIPanelsParams.messageTitle;
			bodyLabel.text = GUIPanelsParams.messageBody;
			base.OnStartShow();
		}

		public void OnButtonOk_Clicked()
		{
			if(GUIPanelsParams.OnMessageOk != null)
				GUIPanelsParams.OnMessageOk();
		}
	}
}
