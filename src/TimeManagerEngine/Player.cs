/*
 * Keeps the list of profile names and, in fields, the progress of the selected profile, loaded
 * from PlayerPrefs in Awake and written back by Save. Each profile switch first stores or deletes
 * the old profile's keys, then changes selectedId, loads or resets progress and raises
 * event_selectedIdChanged. Keys are built from selectedId, so the order of these steps decides
 * whose keys are touched.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TimeManagerEngine
{
	/// <summary>
	/// Player profiles by name and the selected profile's progress, kept in PlayerPrefs: the list
	/// of names, the selected name and each profile's progress under keys that start with its name.
	/// </summary>
	public class Player : wqGlobalSingletonBehaviour<Player>
	{
		public const int LevelsCount = 50;

		public List<string> Ids = new List<string>();
		public event Action<string> event_selectedIdChanged;

		private string selectedId;
		public string SelectedId
		{
			get { return selectedId; }
		}

		// progress of the selected profile
		public int MaxAvailableLevel;
		public int CurrentLevel;
		public int[] levelUnlock;
		public int[] levelStars;
		public int[] comicsShowed;
		public bool firtsLevelComplite;
		public bool crossPromoShow;

		public string NextScene;

		public bool isGameBought
		{
			get { return PlayerProfile.I.isGameBought; }
			set { PlayerProfile.I.isGameBought = value; }
		}

		private void Awake()
		{
			string ids = PlayerPrefs.GetString("players");
			if(ids.Length > 0)
			{
				// Names are stored joined by newlines; the Length check keeps an empty stored
				// string from adding one empty name.
				Ids.AddRange(ids.Split('\n'));
			}
			selectedId = PlayerPrefs.HasKey("selected_player") ? PlayerPrefs.GetString("selected_player") : null;
			LoadProgress();
		}

		public void AddPlayer(string id)
		{
			// Stores the old profile under its own keys before selectedId changes; the new name
			// reaches PlayerPrefs only on Save.
			StoreProgress();
			Ids.Add(id);
			selectedId = id;
			NewProgress();
			SelectedIdChanged();
		}

		public void SelectPlayer(string id)
		{
			StoreProgress();
			selectedId = id;
			LoadProgress();
			SelectedIdChanged();
		}

		/// <summary>
		/// Removes the selected profile and its progress, then selects the first one left.
		/// </summary>
		public void DeletePlayer()
		{
			// Keys are deleted while selectedId still names the removed profile, because Key
			// builds them from it.
			foreach(string key in new string[] { "MaxAvailableLevel", "CurrentLevel", "levelUnlock", "levelStars", "comicsShowed", "firtsLevelComplite", "crossPromoShow" })
			{
				PlayerPrefs.DeleteKey(Key(key));
			}
			Ids.Remove(selectedId);
			selectedId = Ids.Count > 0 ? Ids[0] : null;
			LoadProgress();
			SelectedIdChanged();
		}

		public void Save()
		{
			PlayerPrefs.SetString("players", string.Join("\n", Ids));
			if(selectedId != null)
			{
				PlayerPrefs.SetString("selected_player", selectedId);
			}
			else
			{
				PlayerPrefs.DeleteKey("selected_player");
			}
			StoreProgress();
			// isGameBought is not written here; PlayerProfile.Save stores it.
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Listeners get the new id after the progress fields already hold that profile's values.
		/// </summary>
		private void SelectedIdChanged()
		{
			if(event_selectedIdChanged != null)
				event_selectedIdChanged(selectedId);
		}

		private string Key(string name)
		{
			// For example, id "p1" keeps its stars under "p1_levelStars".
			return selectedId + "_" + name;
		}

		/// <summary>
		/// A new profile starts at level 1 with levels 1-5 open, or all of them when the game is bought.
		/// </summary>
		private void NewProgress()
		{
			MaxAvailableLevel = 1;
			CurrentLevel = 1;
			levelUnlock = new int[LevelsCount];
			levelStars = new int[LevelsCount];
			comicsShowed = new int[6];
			firtsLevelComplite = false;
			crossPromoShow = false;
			for(int i = 0; i < LevelsCount; i++)
			{
				// Index i is level i+1, so indices 0-4 are levels 1-5.
				levelUnlock[i] = i < 5 || isGameBought ? 1 : 0;
			}
		}

		private void LoadProgress()
		{
			NewProgress();
			// Progress starts new, so no profile, or one with no stored MaxAvailableLevel, keeps
			// it; that key stands for all the others.
			if(selectedId == null || !PlayerPrefs.HasKey(Key("MaxAvailableLevel")))
				return;
			MaxAvailableLevel = PlayerPrefs.GetInt(Key("MaxAvailableLevel"));
			CurrentLevel = PlayerPrefs.GetInt(Key("CurrentLevel"));
			levelUnlock = ReadInts(Key("levelUnlock"));
			levelStars = ReadInts(Key("levelStars"));
			comicsShowed = ReadInts(Key("comicsShowed"));
			firtsLevelComplite = PlayerPrefs.GetInt(Key("firtsLevelComplite")) == 1;
			crossPromoShow = PlayerPrefs.GetInt(Key("crossPromoShow")) == 1;
		}

		private void StoreProgress()
		{
			if(selectedId == null)
				return;
			PlayerPrefs.SetInt(Key("MaxAvailableLevel"), MaxAvailableLevel);
			PlayerPrefs.SetInt(Key("CurrentLevel"), CurrentLevel);
			// Arrays are stored as comma lists, {1,1,0} as "1,1,0", which ReadInts splits back;
			// the loaded length comes from the stored list.
			PlayerPrefs.SetString(Key("levelUnlock"), string.Join(",", levelUnlock));
			PlayerPrefs.SetString(Key("levelStars"), string.Join(",", levelStars));
			PlayerPrefs.SetString(Key("comicsShowed"), string.Join(",", comicsShowed));
			PlayerPrefs.SetInt(Key("firtsLevelComplite"), firtsLevelComplite ? 1 : 0);
			PlayerPrefs.SetInt(Key("crossPromoShow"), crossPromoShow ? 1 : 0);
		}

		private int[] ReadInts(string key)
		{
			return Array.ConvertAll(PlayerPrefs.GetString(key).Split(','), int.Parse);
		}
	}
}
