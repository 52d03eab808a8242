using UnityEngine;

namespace TimeManagerEngine
{
public class WindowsSetTitle : MonoBehaviour
{
	public string m_LocalizationKey = "windowname_txt_windows_premium";

	void Awake()
	{
	}
}
}
