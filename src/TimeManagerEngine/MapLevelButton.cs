/*
 * Shows one level spot on the map and lets the player select it. A click sets CurrentLevel if the
 * level is reachable, then asks MetaMapManager to raise its update event, which every button
 * handles by redrawing itself from Player data; press and release also redraw. levelNum is 1-based
 * and indexes levelUnlock and levelStars at levelNum - 1.
 */
using UnityEngine;

namespace TimeManagerEngine
{
	public class MapLevelButton : MonoBehaviour 
	{
		public int levelNum;
		public Collider btnCollider;
		public Renderer btnRenderer;

		public tk2dSpriteCollectionData mapButtonAtlas;
		public tk2dBaseSprite buttonSprite;

		public GameObject flag;
		public GameObject starsGroup;
		public GameObject road;
		public GameObject[] stars;

		private tk2dUIItem uiItem;

		/// <summary>
		/// Field used as the counter of the star loop in HandleOnMapButtonUpdate.
		/// </summary>
		private int i;

		void Start () 
		{
			uiItem = gameObject.GetComponent<tk2dUIItem>();
			uiItem.OnClick += HandleOnClick;
			uiItem.OnDown += HandleOnDown;
			uiItem.OnUp += HandleOnRelease;

			MetaMapManager.Instance.OnMapButtonUpdate += HandleOnMapButtonUpdate;
			HandleOnMapButtonUpdate();
		}

		private void HandleOnRelease ()
		{
			HandleOnMapButtonUpdate();
		}

		private void HandleOnDown ()
		{
			HandleOnMapButtonUpdate();
		}

		private void HandleOnClick ()
		{
			
			if(Player.Instance.MaxAvailableLevel >= levelNum)
			{
				Player.Instance.CurrentLevel = levelNum;
			}

            MetaMapManager.Instance.UpdateButtons();
		}

		public void HandleOnMapButtonUpdate ()
		{
			Player player = Player.Instance;

			// A zero unlock entry hides the spot completely and disables its collider, so it can't
			// be clicked.
			if(player.levelUnlock[levelNum - 1] == 0) // not available for buy
			{
				btnCollider.enabled = false;
				btnRenderer.enabled = false;
				flag.SetActive(false);
				starsGroup.SetActive(false);
			}
			else
			{
				btnCollider.enabled = true;
				btnRenderer.enabled = true;
				
				if(player.MaxAvailableLevel < levelNum) // not available
				{
					buttonSprite.SetSprite(mapButtonAtlas, "spot_1");
					
					flag.SetActive(false);
					starsGroup.SetActive(false);
				}
				else if(player.CurrentLevel != levelNum) // available, not selected
				{
					// The star count picks the sprite: 3 or more gives "spot_5", 2 gives "spot_4",
					// 1 gives "spot_3", and 0 or negative gives "spot_2".
					if(player.levelStars[levelNum - 1] >= 3)
					{
						buttonSprite.SetSprite(mapButtonAtlas, "spot_5");
					}
					else if(player.levelStars[levelNum - 1] == 2)
					{
						buttonSprite.SetSprite(mapButtonAtlas, "spot_4");
					}
					else if(player.levelStars[levelNum - 1] == 1)
					{
						buttonSprite.SetSprite(mapButtonAtlas, "spot_3");
					}
					else
					{
						buttonSprite.SetSprite(mapButtonAtlas, "spot_2");
					}

					flag.SetActive(false);
					starsGroup.SetActive(false);
				}
				else // selected
				{
                    // The shared selection effect moves onto the selected spot.
                    MetaMapManager.I.selectEffect.transform.position = transform.position;

					buttonSprite.SetSprite(mapButtonAtlas, "spot_2");

					for(i = 0; i < stars.Length; i++)
					{
						// Turns on the first levelStars entries: with 2 stars, stars[0] and
						// stars[1] show and the rest are hidden.
						if(i < player.levelStars[levelNum - 1])
						{
							stars[i].SetActive(true);
						}
						else
						{
							stars[i].SetActive(false);
						}
					}
                    
					flag.SetActive(true);

					// A negative star value hides the whole star group.
					if(player.levelStars[levelNum - 1] < 0)
					{
						starsGroup.SetActive(false);
					}
					else
					{
						starsGroup.SetActive(true);
					}
				}
			}
		}

	}
}
