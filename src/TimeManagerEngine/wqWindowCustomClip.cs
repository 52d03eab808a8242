using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Window shown and hidden by wqWindowManager; showing activates its object, hiding deactivates it.
	/// </summary>
	public class wqWindowCustomClip : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		public void Show()
		{
			gameObject.SetActive(true);
			OnStartShow();
			OnFinishShow();
		}

		public void Hide()
		{
			OnStartHide();
			gameObject.SetActive(false);
		}

		protected virtual void OnStartShow()
		{
		}

		protected virtual void OnFinishShow()
		{
		}

		protected virtual void OnStartHide()
		{
		}
	}
}
