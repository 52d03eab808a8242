/*
 * When the map scene starts, shows the cross-promo interstitial once after the first level is
 * completed; otherwise it shows the map interstitial only when more than five levels are
 * available.
 */
using TimeManagerEngine;
using UnityEngine;
using Cyvatix.Ad;

public class MapIntrestitial : MonoBehaviour
{
    void Start()
    {
        if (Player.I.firtsLevelComplite && !Player.I.crossPromoShow)
        {
            AdManager.Instance.ShowInterstitial("CrossPromo");
            Player.I.crossPromoShow = true;
            Player.I.firtsLevelComplite = false;
        }
        else
        {
            int lvl = Player.I.MaxAvailableLevel;
            if (lvl <= 5)
                return;
            AdManager.Instance.ShowInterstitial("Map");
        }
    }
}
