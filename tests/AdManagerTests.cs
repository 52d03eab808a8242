using System.Collections.Generic;
using System.Reflection;
using Cyvatix.Ad;
using Cyvatix.Ad.AdMob;
using Cyvatix.Ad.Appnext;
using Cyvatix.AdvertisingCore;
using UnityEngine;
using Xunit;

public class AdManagerTests
{
    [Fact]
    public void ShowInterstitial_FallsBackToAppnext_WhenAdMobHasNoneLoaded()
    {
        typeof(AdManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Frames.Reset();
        GoogleMobileAds.Api.MobileAds.FailLoads = true;

        var adMobSettings = ScriptableObject.CreateInstance<AdMobSettings>();
        var adMobMap = new AdMobSettings.Interstitial();
        Set(adMobMap, "m_alias", Alias("Map"));
        Set(adMobMap, "m_adUnitID", "admob-map");
        adMobSettings.Interstitials.Add(adMobMap);

        var appnextSettings = ScriptableObject.CreateInstance<AppnextSettings>();
        var appnextMap = new AppnextSettings.AppnextInterstitial();
        Set(appnextMap, "m_alias", Alias("Map"));
        Set(appnextMap, "m_adUnitID", "appnext-map");
        appnextSettings.Interstitials.Add(appnextMap);

        var interstitials = new List<IInterstitial> { new AdMobWrapper(adMobSettings, true), new AppnextWrapper(appnextSettings, true) };
        AdManager manager = AdManager.Instance;
        manager.Initialise(new AdWrappersLists(interstitials, new List<IVideo>(), new List<IBanner>()));
        AdResult result = null;
        manager.OnInterstitialResult += r => result = r;

        Frames.Run(1); // the preloads answer: AdMob fails, Appnext loads
        manager.ShowInterstitial("Map");
        Assert.Null(result);
        Frames.Run(1); // the Appnext ad is closed

        Assert.Equal("Map", result.Alias);
        Assert.Equal(ShowResult.Success, result.Result);
    }

    static AdsAlias Alias(string value)
    {
        var alias = new AdsAlias(AdsType.Interstitial);
        Set(alias, "m_value", value);
        return alias;
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }
}
