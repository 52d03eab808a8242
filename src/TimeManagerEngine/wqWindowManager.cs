using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// Shows and hides the windows among its children (inactive ones included), found by object name.
	/// </summary>
	public class wqWindowManager : MonoBehaviour
	{
		/// <summary>
		/// Windows here have no show animation, so a window is always shown at once; immediately is
		/// kept for the callers.
		/// </summary>
		public void ShowWnd(string name, bool hideOthers = false, bool immediately = false)
		{
			wqWindowCustomClip wnd = FindWnd(name);
			if(wnd == null) return;
			if(hideOthers)
			{
				foreach(wqWindowCustomClip other in GetComponentsInChildren<wqWindowCustomClip>(true))
				{
					if(other != wnd) HideWnd(other);
				}
			}
			wnd.Show();
		}

		public void HideWnd(string name)
		{
			wqWindowCustomClip wnd = FindWnd(name);
			if(wnd != null) HideWnd(wnd);
		}

		/// <summary>
		/// A window that is not shown is left alone.
		/// </summary>
		public void HideWnd(wqWindowCustomClip wnd)
		{
			if(wnd.gameObject.activeSelf)
			{
				wnd.Hide();
			}
		}

		public void HideAll()
		{
			foreach(wqWindowCustomClip wnd in GetComponentsInChildren<wqWindowCustomClip>(true))
			{
				HideWnd(wnd);
			}
		}

		public void ChangeWndTo(string name)
		{
			HideAll();
			ShowWnd(name);
		}

		private wqWindowCustomClip FindWnd(string name)
		{
			foreach(wqWindowCustomClip wnd in GetComponentsInChildren<wqWindowCustomClip>(true))
			{
				if(wnd.name == name) return wnd;
			}
			Debug.LogError("Window not found: " + name);
			return null;
		}
	}
}
