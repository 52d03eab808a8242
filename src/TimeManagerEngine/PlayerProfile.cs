using UnityEngine;

namespace TimeManagerEngine
{
	/// <summary>
	/// What belongs to the game rather than to one player profile: the full-game purchase.
	/// </summary>
	public class PlayerProfile : wqGlobalSingletonBehaviour<PlayerProfile>
	{
		public bool isGameBought;

		private void Awake()
		{
			isGameBought = PlayerPrefs.GetInt("isGameBought") == 1;
		}

		public void Save()
		{
			PlayerPrefs.SetInt("isGameBought", isGameBought ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
