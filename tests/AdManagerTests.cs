/*
 * Tests for the ad manager, driven through its network wrappers. Each test gets a new manager and
 * a new frame clock, so nothing carries over from the test before. Tests build settings assets
 * with the aliases Map, Videos and Banner and hand wrapper lists to Initialise or to an
 * AdInitialiser component. They advance frames with Frames.Run so that loads, connects and closes
 * can answer. They then compare the ordered Alias:Result strings, the names of the wrappers that
 * served, and the banner log lines. Results pile up in call order across a test, so each assertion
 * checks the whole sequence so far.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyvatix;
using Cyvatix.Ad;
using Cyvatix.Ad.AdColony;
using Cyvatix.Ad.AdMob;
using Cyvatix.Ad.Appnext;
using Cyvatix.Ad.ChartboostAd;
using Cyvatix.Ad.UnityAd;
using UnityEngine;
using Xunit;
using static Host.Scenes;
using Chartboost = ChartboostSDK.Chartboost;
using MobileAds = GoogleMobileAds.Api.MobileAds;
using RewardBasedVideoAd = GoogleMobileAds.Api.RewardBasedVideoAd;

/// <summary>
/// xUnit creates a new instance for each test and calls Dispose afterwards, so each test's log
/// handler and lists live only for that test.
/// </summary>
public class AdManagerTests : System.IDisposable
{
    /// <summary>
    /// Every AdResult raised by the manager's interstitial and video events, in arrival order.
    /// Banner outcomes never land here; they are read from the log instead.
    /// </summary>
    private readonly List<AdResult> results = new List<AdResult>();
    /// <summary>
    /// OnLog sends engine messages of type Error to errors and every other type here.
    /// </summary>
    private readonly List<string> logs = new List<string>();
    private readonly List<string> errors = new List<string>();
    // The wrappers whose ads were shown, in the order they ended.
    private readonly List<string> served = new List<string>();

    /// <summary>
    /// The order matters. The frame queue is cleared and the private static _instance is nulled
    /// first, so that the AdManager.Instance reads that follow get a new manager, with none of the
    /// wrappers or result subscribers an earlier test left on the old one.
    /// </summary>
    public AdManagerTests()
    {
        Frames.Reset();
        typeof(AdManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AdManager.Instance.OnInterstitialResult += results.Add;
        AdManager.Instance.OnVideoResult += results.Add;
        // logMessageReceived is a static event, so Dispose must remove this handler or old test
        // instances would keep collecting messages.
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
    }

    [Fact]
    public void Start_AdInitialiserSkipsNullAndMissingSettings_AndServesEveryKindInListOrder()
    {
        // The object stays inactive while components are added and their private fields are set,
        // so the initialisers' start-up code, which runs on activation, already sees its settings.
        var ads = new GameObject("Ads");
        ads.SetActive(false);
        // The list holds a null entry and an Appnext initialiser with no settings, so both skip
        // paths are exercised alongside four configured networks.
        var initialisers = new List<WrapperInitialiser>
        {
            Add<AdMobInitialiser>(ads, NewAdMob()), null, Add<AdColonyInitialiser>(ads, NewAdColony()),
            ads.AddComponent<AppnextInitialiser>(), Add<ChartboostInitialiser>(ads, NewChartboost()), Add<UnityAdsInitialiser>(ads, NewUnityAds())
        };
        Set(ads.AddComponent<AdInitialiser>(), "_initialisers", initialisers);
        // Activation runs the AdInitialiser over the list above.
        ads.SetActive(true);
        // Only the settings-less Appnext initialiser logs an error; the null entry is passed over
        // without one.
        Assert.Single(errors); // the Appnext initialiser has no settings
        Frames.Run(2); // AdColony and Chartboost connect, then every network has loaded

        AdManager.Instance.ShowInterstitial("Map");
        // AdMob, first in the list, served it: Chartboost's is still cached.
        Assert.True(Chartboost.hasInterstitial(ChartboostSDK.CBLocation.locationFromName("Level Complete")));
        // The video and the banner go through their lists in the same order; only the video's
        // outcome reaches results.
        AdManager.Instance.ShowVideo("Videos");
        AdManager.Instance.ShowBanner("Banner");
        // One frame lets the interstitial and video shows report their ends.
        Frames.Run(1);

        Assert.Equal(new[] { "Map:Success", "Videos:Success" }, Results());
        Assert.Equal(new[] { "[AdMob] banner admob-banner shown: Banner at Bottom" }, BannerViews());
    }

    [Fact]
    public void Interstitial_FailsAtOnce_LoadsForNextTime_FallsBackInRegistrationOrder()
    {
        // These switches make every load on AdMob, Appnext and Chartboost fail. They are set
        // before the wrappers are built, so the initial preloads fail too.
        MobileAds.FailLoads = appnext.Ad.FailLoads = Chartboost.FailLoads = true;
        var wrappers = new List<IInterstitial>
        {
            new AdMobWrapper(NewAdMob(), true), new AppnextWrapper(NewAppnext(), true), new ChartboostWrapper(NewChartboost(), true)
        };
        // Each handler records the type name of its own wrapper, so served shows which network
        // ended each show and in what order.
        wrappers.ForEach(w => w.OnInterstitialShowResult += r => served.Add(w.GetType().Name));
        // The order of the list is the fallback order the manager tries.
        AdManager.Instance.Initialise(new AdWrappersLists(wrappers, new List<IVideo>(), new List<IBanner>()));
        Frames.Run(2); // every preload fails (Chartboost connects first)

        // No wrapper has an alias "Unknown", and "Map" has nothing loaded, so both fail at once
        // rather than waiting for a load.
        AdManager.Instance.ShowInterstitial("Unknown");
        AdManager.Instance.ShowInterstitial("Map");
        Assert.Equal(new[] { "Unknown:Fail", "Map:Fail" }, Results());

        MobileAds.FailLoads = appnext.Ad.FailLoads = Chartboost.FailLoads = false;
        Frames.Run(1); // the loads that the failed show started answer
        for (int i = 0; i < 3; i++)
        {
            AdManager.Instance.ShowInterstitial("Map"); // each show uses up one network's ad
        }
        Frames.Run(1);

        // Three ads loaded, one per network, are used up in list order: AdMob first, then Appnext,
        // then Chartboost.
        Assert.Equal(new[] { "AdMobWrapper", "AppnextWrapper", "ChartboostWrapper" }, served);
        Assert.Equal(new[] { "Unknown:Fail", "Map:Fail", "Map:Success", "Map:Success", "Map:Success" }, Results());
    }

    [Fact]
    public void Video_IsReadyOnceLoaded_ShowsInRegistrationOrder_LeftBeforeItsEndIsSkip()
    {
        // Unity Ads is last in the list, so it serves only after the three networks before it have
        // used their loaded videos.
        var wrappers = new List<IVideo>
        {
            new AdMobWrapper(NewAdMob(), true), new AdColonyWrapper(NewAdColony(), true),
            new ChartboostWrapper(NewChartboost(), true), new UnityAdsWrapper(NewUnityAds())
        };
        wrappers.ForEach(w => w.OnVideoShowResult += r => served.Add(w.GetType().Name));
        AdManager.Instance.Initialise(new AdWrappersLists(new List<IInterstitial>(), wrappers, new List<IBanner>()));

        Assert.False(AdManager.Instance.IsVideoReady("Videos")); // asking Unity Ads starts its load
        // Two frames: AdColony and Chartboost connect in the first, and the loads finish in the
        // second.
        Frames.Run(2);
        Assert.True(AdManager.Instance.IsVideoReady("Videos"));

        AdManager.Instance.ShowVideo("Videos"); // AdMob
        AdManager.Instance.ShowVideo("Videos"); // AdColony
        AdManager.Instance.ShowVideo("Videos"); // Chartboost
        Chartboost.closeImpression(); // the player leaves Chartboost's video
        AdManager.Instance.ShowVideo("Videos"); // Unity Ads
        Frames.Run(1); // AdMob and AdColony have loaded anew

        // Makes AdMob's next rewarded video close before its end, which is reported as Skip.
        RewardBasedVideoAd.CloseBeforeEnd = true;
        AdManager.Instance.ShowVideo("Videos"); // AdMob, left before its end
        AdManager.Instance.ShowVideo("Videos"); // AdColony, with its new ad
        Frames.Run(1);

        // Chartboost comes first in both lists. Closing its impression reports Skip at once, while
        // the AdMob, AdColony and Unity Ads shows report on the following frame.
        Assert.Equal(new[] { "ChartboostWrapper", "AdMobWrapper", "AdColonyWrapper", "UnityAdsWrapper", "AdMobWrapper", "AdColonyWrapper" }, served);
        Assert.Equal(new[] { "Videos:Skip", "Videos:Success", "Videos:Success", "Videos:Success", "Videos:Skip", "Videos:Success" }, Results());
    }

    [Fact]
    public void Video_AdColonyAndChartboostConnectFirst_AndNotWithoutANetwork()
    {
        // With no reachability, neither wrapper starts a connect, so nothing can load.
        Application.internetReachability = NetworkReachability.NotReachable;
        var adColony = new AdColonyWrapper(NewAdColony(), true);
        var chartboost = new ChartboostWrapper(NewChartboost(), true);
        AdManager.Instance.Initialise(new AdWrappersLists(new List<IInterstitial>(), new List<IVideo> { adColony, chartboost }, new List<IBanner>()));
        AdManager.Instance.ShowVideo("Videos"); // no network: neither starts a connect
        Frames.Run(2);
        // After two frames neither network has a video, which shows that no connect was started.
        Assert.False(adColony.IsLoaded("Videos") || chartboost.IsLoaded("Videos"));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        AdManager.Instance.ShowVideo("Videos"); // not connected: both decline and start a connect
        Assert.Equal(new[] { "Videos:Fail", "Videos:Fail" }, Results()); // both shows failed at once
        Frames.Run(2); // connected, then preloaded
        Assert.True(adColony.IsLoaded("Videos") && chartboost.IsLoaded("Videos"));
    }

    [Fact]
    public void Banner_RetriesOnTheNextWrapper_RefusesASecondShow_Hides()
    {
        // Two AdMob wrappers told apart only by their banner id, which the banner log lines show.
        var banners = new List<IBanner> { new AdMobWrapper(NewAdMob(), false), new AdMobWrapper(NewAdMob("admob-banner-2"), false) };
        AdManager.Instance.Initialise(new AdWrappersLists(new List<IInterstitial>(), new List<IVideo>(), banners));

        // The first wrapper's banner load will fail, so the manager moves on to the second one.
        MobileAds.FailLoads = true;
        AdManager.Instance.ShowBanner("Banner");
        Frames.Run(1); // the first one's load fails: the second one loads
        MobileAds.FailLoads = false;
        AdManager.Instance.ShowBanner("Banner"); // refused while the second one loads
        Frames.Run(1);
        AdManager.Instance.ShowBanner("Banner"); // refused while it is shown
        // Collects what a direct call to the second wrapper reports, bypassing the manager's
        // refusal.
        var again = new List<ShowResult>();
        banners[1].ShowBanner("Banner", again.Add); // asked directly, it is already on screen
        Frames.Run(1);
        Assert.Equal(new[] { ShowResult.Success }, again);
        // Hiding frees the alias, so the next ShowBanner starts again from the first wrapper in
        // the list.
        AdManager.Instance.HideBanner("Banner");
        AdManager.Instance.ShowBanner("Banner"); // hidden, the alias is free: the first one is tried again
        Frames.Run(1);

        // Only the second banner was shown before the hide. The first one failed its load and
        // logged no "shown" line, and the refused shows left no line either.
        Assert.Equal(new[]
        {
            "[AdMob] banner admob-banner-2 shown: Banner at Bottom", "[AdMob] banner admob-banner-2 hidden", "[AdMob] banner admob-banner shown: Banner at Bottom"
        }, BannerViews());
    }

    [Fact]
    public void AdMob_ShowCalledAgainBeforeTheClose_ReportsOnce()
    {
        // The AdMob ad objects are used directly, with no wrapper or manager around them.
        var interstitial = new AdMobInterstitial("admob-map");
        var video = new AdMobVideo("admob-videos");
        var shown = new List<string>();
        interstitial.Show(r => shown.Add("interstitial " + r)); // nothing loaded yet: nothing shows
        video.Show(r => shown.Add("video " + r));
        interstitial.Load();
        video.Load();
        Frames.Run(1);
        // These are the second Show calls on each object. Only one line per object may appear, so
        // the calls made before the load report nothing later on.
        interstitial.Show(r => shown.Add("interstitial " + r));
        video.Show(r => shown.Add("video " + r));
        Frames.Run(1);

        Assert.Equal(new[] { "interstitial Success", "video Success" }, shown);
    }

    private string[] Results()
    {
        // Renders each result as Alias:Result, for example "Map:Success", in the order the events
        // arrived.
        return results.Select(r => r.Alias + ":" + r.Result).ToArray();
    }

    // What the banner views were asked to do.
    private string[] BannerViews()
    {
        // Keeps only the AdMob banner lines, dropping the other log traffic.
        return logs.Where(l => l.StartsWith("[AdMob] banner")).ToArray();
    }

    private void OnLog(string text, string stackTrace, LogType type)
    {
        (type == LogType.Error ? errors : logs).Add(text);
    }

    // Adds an initialiser with its settings asset, as the scene data would.
    private static WrapperInitialiser Add<T>(GameObject ads, ScriptableObject settings) where T : WrapperInitialiser
    {
        // The private _settings field is set through the Host.Scenes helper, the way serialized
        // scene data would fill it.
        T initialiser = ads.AddComponent<T>();
        Set(initialiser, "_settings", settings);
        return initialiser;
    }

    // Settings assets with the aliases the game uses: "Map", "Videos" and "Banner".
    private static AdMobSettings NewAdMob(string bannerId = "admob-banner")
    {
        // Each Entry call is given a new entry object, its alias, the name of the entry's id field
        // and the id.
        var settings = ScriptableObject.CreateInstance<AdMobSettings>();
        settings.Interstitials.Add(Entry(new AdMobSettings.Interstitial(), "Map", "m_adUnitID", "admob-map"));
        settings.Videos.Add(Entry(new AdMobSettings.Video(), "Videos", "_placement", "admob-videos"));
        // bannerId lets the banner test build two AdMob wrappers whose log lines differ, for
        // example "admob-banner" and "admob-banner-2".
        settings.Banners.Add(Entry(new AdMobSettings.Banner(), "Banner", "m_adUnitID", bannerId));
        return settings;
    }

    private static AdColonySettings NewAdColony()
    {
        var settings = ScriptableObject.CreateInstance<AdColonySettings>();
        settings.Videos.Add(Entry(new AdColonySettings.Video(), "Videos", "m_zoneId", "adcolony-videos"));
        return settings;
    }

    private static AppnextSettings NewAppnext()
    {
        var settings = ScriptableObject.CreateInstance<AppnextSettings>();
        settings.Interstitials.Add(Entry(new AppnextSettings.AppnextInterstitial(), "Map", "m_adUnitID", "appnext-map"));
        return settings;
    }

    private static ChartboostSettings NewChartboost()
    {
        var settings = ScriptableObject.CreateInstance<ChartboostSettings>();
        // The interstitial location "Level Complete" is the one the first test checks is still
        // cached after AdMob serves.
        settings.Interstitials.Add(Entry(new Interstitial(), "Map", "m_location", "Level Complete"));
        settings.Videos.Add(Entry(new Video(), "Videos", "m_location", "Level Start"));
        return settings;
    }

    private static UnityAdsSettings NewUnityAds()
    {
        var settings = ScriptableObject.CreateInstance<UnityAdsSettings>();
        // The Unity Ads entry uses the id "rewardedVideo" under the alias "Videos".
        settings.Videos.Add(Entry(new UnityAdsSettings.Video(), "Videos", "m_zoneId", "rewardedVideo"));
        return settings;
    }
}
