using UnityEngine;
using System.Collections.Generic;

namespace TimeManagerEngine
{
	/// <summary>
	/// Localized texts from the Resources table "Localization" (key=value lines); a missing key
	/// gives the key back.
	/// </summary>
	public static class LocalizationManager
	{
		private static Dictionary<string, string> m_Strings;

		public static string GetLocalizedString(string key)
		{
			if(m_Strings == null)
			{
				m_Strings = new Dictionary<string, string>();
				TextAsset table = Resources.Load<TextAsset>("Localization");
				if(table != null)
				{
					foreach(string line in table.text.Split('\n'))
					{
						int eq = line.IndexOf('=');
						if(eq > 0)
						{
							m_Strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
						}
					}
				}
			}
			string value;
			return m_Strings.TryGetValue(key, out value) ? value : key;
		}
	}
}
