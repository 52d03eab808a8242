using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace TimeManagerEngine
{
public class WindowsSetTitle : MonoBehaviour
{
	public string m_LocalizationKey = "windowname_txt_windows_premium";

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	private static extern bool SetWindowText(IntPtr hWnd, string text);

	[DllImport("user32.dll")]
	private static extern IntPtr GetActiveWindow();

	/// <summary>
	/// On the Windows player the window title becomes the localized game name; elsewhere nothing.
	/// </summary>
	void Awake()
	{
		if(Application.platform == RuntimePlatform.WindowsPlayer)
		{
			// Runs once in Awake and titles the window active at that moment, using the localized
			// string for m_LocalizationKey.
			SetWindowText(GetActiveWindow(), LocalizationManager.GetLocalizedString(m_LocalizationKey));
		}
	}
}
}
