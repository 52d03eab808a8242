/*
 * Plays whole scenes through Host's Game class. Start resets the test world with PlayerPrefs lines
 * and starts a scene. Run sends text commands such as click, type, set, frames N and show to
 * Game.Execute and joins their output. show returns a text listing of the scene, which assertions
 * search for object names, button states such as kDisabled or kNormal, "[window]" marks and quoted
 * label texts. Frame counts are waits for fades, the Loader and the store to finish. Game state is
 * read from Player.I and from the saved PlayerPrefs.txt file. Logged captures console output and
 * engine log messages together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvatix.Ad;
using Host;
using TimeManagerEngine;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game's jobs played through the host, as a player would: its scenes and its commands.
public class GameTests : IDisposable
{
    // Leaves no scene behind for the next test class.
    public void Dispose() => TestWorld.Reset();

    /// <summary>
    /// Select is lazy, but string.Concat walks it in order, so the commands run one after another
    /// and their outputs are joined with no separator.
    /// </summary>
    private static string Run(params string[] commands) => string.Concat(commands.Select(Game.Execute));

    private static string Show() => Game.Execute("show");

    /// <summary>
    /// The name of the scene the host has active, used to see where the Loader has moved to.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// The reset comes first, so the scene starts with exactly these prefs and no state from an
    /// earlier test.
    /// </summary>
    private static void Start(string scene, params string[] prefs)
    {
        TestWorld.Reset(prefs);
        Game.Start(scene);
    }

    // The main menu once its fade has ended; the map once its fade has ended and the store answered.
    private static string Menu(params string[] prefs) { Start("MainMenu", prefs); return Run("frames 25", "show"); }

    /// <summary>
    /// The map needs 45 frames, against the menu's 25, before its store buttons leave their
    /// disabled state.
    /// </summary>
    private static string Map(params string[] prefs) { Start("MetaMap", prefs); return Run("frames 45", "show"); }

    // Builds SCENE through the Loader, so that settings can be set before it starts.
    private static void Via(string scene, params string[] settings)
    {
        // Two frames are what the Loader needs to build the next scene, as the Loader test also
        // shows.
        Game.Start("Loader");
        Player.I.NextScene = scene;
        Run(settings.Select(s => "set " + s).ToArray());
        Run("frames 2");
    }

    // Profile Ann as the game scene leaves it: at LEVEL, levels 1..OPEN open, STARS from level 1.
    private static string[] Ann(int level, int open = 5, int[] stars = null, int comic1 = 1, string extra = "")
    {
        // Builds one value per level, for example Ann(4, stars: {3,2,1,2}) gives levelUnlock
        // "1,1,1,1,1,0,…" and levelStars "3,2,1,2,0,…"; comic1 is the first comic's shown flag.
        string Ints(Func<int, int> f) => string.Join(",", Enumerable.Range(0, Player.LevelsCount).Select(f));
        return new[] { "players=Ann", "selected_player=Ann", "Ann_MaxAvailableLevel=" + level, "Ann_CurrentLevel=" + level,
            "Ann_levelUnlock=" + Ints(i => i < open ? 1 : 0), "Ann_levelStars=" + Ints(i => stars != null && i < stars.Length ? stars[i] : 0),
            "Ann_comicsShowed=" + comic1 + ",0,0,0,0,0", extra };
    }

    // New profiles by name, the first one selected.
    private static string[] Names(params string[] names) => new[] { "players=" + string.Join("%0A", names), "selected_player=" + names[0] };

    private static tk2dUITextInput NameInput => Object.FindObjectOfType<tk2dUITextInput>();

    // What the program printed while ACT ran, with the engine's log messages marked "log: ".
    private static string Logged(Action act)
    {
        // Both the console writer and the log handler are restored in finally, so a failing action
        // doesn't leave output redirected for later tests.
        var text = new StringWriter();
        TextWriter console = Console.Out;
        Application.LogCallback log = (message, stack, type) => text.WriteLine("log: " + message);
        Console.SetOut(text);
        Application.logMessageReceived += log;
        try { act(); } finally { Application.logMessageReceived -= log; Console.SetOut(console); }
        return text.ToString();
    }

    // --- main menu

    [Fact]
    public void MainMenu_OnDesktop_FadesInPlaysMusicAndAsksForTheFirstProfile()
    {
        Start("MainMenu");
        // Before any frame has run, the fade's Shadow object is still in the scene.
        Assert.Contains("  Shadow", Show());
        string shown = Run("frames 25", "show");
        Assert.DoesNotContain("Shadow", shown);
        Assert.Contains("Services music=music_main_menu", shown);
        // With no profiles saved, the new-profile form opens and cannot be cancelled, and the
        // greeting has no name after it yet.
        Assert.Contains("NewPlayerPanel [window]", shown);
        Assert.Contains("NewPlayerCancel kDisabled", shown);
        Assert.Contains("WelcomeLabel \"Hello, \"", shown);
        Assert.Contains("  Trophies", shown);
        Assert.DoesNotContain("MPCButton", shown);
    }

    [Fact]
    public void MainMenu_OnMobile_MakesProfilePlayerAndHidesTheProfileButtons()
    {
        // The platform is set after the reset and before the scene starts, so the menu takes its
        // mobile path.
        TestWorld.Reset();
        Application.platform = RuntimePlatform.Android;
        Game.Start("MainMenu");
        string shown = Run("frames 25", "show");
        // On mobile a single profile named "Player" is created and selected without asking.
        Assert.Equal(new[] { "Player" }, Player.I.Ids);
        Assert.Equal("Player", Player.I.SelectedId);
        Assert.DoesNotContain("Profiles", shown);
        Assert.DoesNotContain("WelcomeLabel", shown);
        Assert.DoesNotContain("[window]", shown);
    }

    [Fact]
    public void MainMenu_HidesTheTrophyButtonWhenTrophiesAreOff()
    {
        TestWorld.Reset(Ann(2));
        // Via is needed because the setting must be changed before the main menu starts.
        Via("MainMenu", "isTrophiesEnabled false");
        Assert.DoesNotContain("Trophies", Show());
    }

    [Fact]
    public void SettingsAndAchievementsWindows_OpenAndClose()
    {
        Menu(Ann(2));
        // Each button opens its window and the matching close button removes it from the listing.
        Assert.Contains("SettingsPanel [window]", Run("click Settings", "show"));
        Assert.DoesNotContain("SettingsPanel", Run("click SettingsClose", "show"));
        Assert.Contains("AchievementsPanel [window]", Run("click Trophies", "show"));
        Assert.DoesNotContain("AchievementsPanel", Run("click AchievementsClose", "show"));
    }

    [Fact]
    public void Quit_AsksFirstThenSavesAndQuits()
    {
        Menu();
        // A profile is created first, so the quit has something to save.
        Run("type NameInput Ann", "click NewPlayerOk");
        Assert.Contains("ConfirmTitle \"Exit\"", Run("click Exit", "show"));
        Assert.DoesNotContain("ConfirmPanel", Run("click ConfirmNo", "show"));
        // No prefs file exists before the confirmed quit, so the file read afterwards was written
        // by it.
        Assert.False(File.Exists("PlayerPrefs.txt"));
        Assert.Contains("log: Application.Quit", Logged(() => Run("click Exit", "click ConfirmYes")));
        Assert.Contains("players=Ann", File.ReadAllLines("PlayerPrefs.txt"));
    }

    // --- profiles

    [Fact]
    public void FirstProfile_CannotBeCancelledAndClosesTheForm()
    {
        Menu();
        // Cancel is disabled for the first profile, so the click changes nothing and the form
        // stays open for the name.
        string shown = Run("click NewPlayerCancel", "type NameInput Ann", "click NewPlayerOk", "show");
        Assert.Equal(new[] { "Ann" }, Player.I.Ids);
        Assert.DoesNotContain("[window]", shown);
        Assert.Contains("WelcomeLabel \"Hello, Ann\"", shown);
    }

    [Fact]
    public void NewProfile_TrimsTheNameThenAddsAndSelectsIt()
    {
        Menu(Ann(1));
        Run("click Profiles", "click ProfilesNew");
        // The text is set straight on the input, padding included, so the trim in the OK handler
        // is what yields "Bob".
        NameInput.Text = "  Bob  ";
        string shown = Run("click NewPlayerOk", "show");
        Assert.Equal(new[] { "Ann", "Bob" }, Player.I.Ids);
        Assert.Equal("Bob", Player.I.SelectedId);
        Assert.Contains("PlayersPanel [window]", shown);
        // The new profile is listed in the second slot and marked as selected.
        Assert.Contains("Slot2 \"Bob\"", shown);
        Assert.Contains("Slot2Selected", shown);
    }

    [Theory]
    [InlineData("   ", "Please enter a name.")]
    [InlineData("Ann", "A player with this name already exists.")]
    public void NewProfile_RefusesAnEmptyOrTakenNameWithAMessage(string name, string message)
    {
        Menu(Ann(1));
        Run("click Profiles", "click ProfilesNew");
        // Either a blank name or one equal to the existing "Ann" is refused.
        NameInput.Text = name;
        Assert.Contains("MessageBody \"" + message + "\"", Run("click NewPlayerOk", "show"));
        // Dismissing the message returns to the form with its input cleared; cancelling then goes
        // back to the list with no profile added.
        Assert.Contains("NewPlayerPanel [window]", Run("click MessageOk", "show"));
        Assert.Equal("", NameInput.Text);
        Assert.Contains("PlayersPanel [window]", Run("click NewPlayerCancel", "show"));
        Assert.Equal(new[] { "Ann" }, Player.I.Ids);
    }

    [Fact]
    public void WelcomeLabel_FollowsTheProfileSelectedInTheList()
    {
        // Names selects its first name, so the greeting starts with Ann.
        Assert.Contains("WelcomeLabel \"Hello, Ann\"", Menu(Names("Ann", "Bob")));
        // A frame is run between opening the list and clicking the second slot.
        string shown = Run("click Profiles", "frames 1", "click Slot2", "show");
        Assert.Equal("Bob", Player.I.SelectedId);
        Assert.Contains("WelcomeLabel \"Hello, Bob\"", shown);
    }

    [Fact]
    public void ProfilesList_DeletesOnConfirmationAndSavesOnOk()
    {
        Menu(Names("Bob", "Ann"));
        // The confirmation names Bob, the selected profile, as the one to delete.
        Assert.Contains("ConfirmBody \"Do you really want to delete the player Bob?\"", Run("click Profiles", "click ProfilesDelete", "show"));
        Assert.Contains("PlayersPanel [window]", Run("click ConfirmNo", "show"));
        Assert.Equal(2, Player.I.Ids.Count);
        string shown = Run("click ProfilesDelete", "click ConfirmYes", "show");
        Assert.Equal(new[] { "Ann" }, Player.I.Ids);
        // With one profile left, Delete is disabled and the second slot is gone.
        Assert.Contains("ProfilesDelete kDisabled", shown);
        Assert.DoesNotContain("Slot2", shown);
        Assert.DoesNotContain("[window]", Run("click ProfilesOk", "show"));
        // OK saves the prefs with Ann selected.
        Assert.Contains("selected_player=Ann", File.ReadAllLines("PlayerPrefs.txt"));
    }

    [Theory]
    [InlineData(1, "ProfilesDelete", "ProfilesNew")]
    [InlineData(6, "ProfilesNew", "ProfilesDelete")]
    public void ProfilesList_KeepsOneAtLeastAndSixAtMost(int count, string off, string on)
    {
        // One profile is the least allowed and six the most, so at these counts clicking the
        // disabled button adds or removes nothing and no extra window opens.
        Menu(Names(Enumerable.Range(1, count).Select(i => "P" + i).ToArray()));
        string shown = Run("click Profiles", "click " + off, "show");
        Assert.Contains(off + " kDisabled", shown);
        Assert.Contains(on + " kNormal", shown);
        // Exactly one line of the listing may carry "[window]", the profiles list itself.
        Assert.Single(shown.Split('\n'), l => l.Contains("[window]"));
        Assert.Equal(count, Player.I.Ids.Count);
    }

    // --- menu to map, loader

    [Fact]
    public void Play_ShowsTheFirstComicOnceThenTheMapThroughTheLoader()
    {
        // comic1: 0 marks the first comic as not yet seen.
        Menu(Ann(1, comic1: 0));
        Run("click Play", "frames 16");
        Assert.Equal("Loader", Scene);
        // The Loader tries to load the comic scene, which the host does not have, and logs that.
        Assert.Contains("Scene Comics01 is not part of this program.", Logged(() => Run("frames 2")));
        // Restarting from the saved prefs shows that the comic now counts as seen: 16 plus 2
        // frames lead straight to the map.
        Menu(File.ReadAllLines("PlayerPrefs.txt"));
        Run("click Play", "frames 18");
        Assert.Equal("MetaMap", Scene);
    }

    [Fact]
    public void Loader_ShowsTheLoadingPanelThenLoadsTheNextScene()
    {
        Start("Loader", Ann(3));
        // The Loader's panel starts playing its Hide animation.
        Assert.Contains("LoadingPanel playing=Hide [window]", Show());
        Player.I.NextScene = "MetaMap";
        Assert.Contains("Scene MetaMap", Run("frames 2", "show"));
    }

    // --- the map

    [Fact]
    public void Map_SelectsTheLastLevelDrawsSpotsAndStarsAndSelectsOnlyOpenLevels()
    {
        // Ann is at level 4 with stars 3, 2, 1, 2. Per the assertions below, the current level
        // shows spot_2, and other levels show spot_5, spot_4 and spot_3 for 3, 2 and 1 stars.
        // Level 5, open but without stars, shows spot_1, and the locked level 6 is hidden.
        string shown = Map(Ann(4, stars: new[] { 3, 2, 1, 2 }));
        Assert.Equal(4, Player.I.CurrentLevel);
        foreach (string spot in new[] { "Level1 sprite=spot_5", "Level2 sprite=spot_4", "Level3 sprite=spot_3", "Level4 sprite=spot_2", "Level5 sprite=spot_1", "Level6 hidden sprite=spot_1" })
        {
            // The appended newline makes each expected text end its line, so a line with anything
            // more after it does not match.
            Assert.Contains(spot + "\n", shown);
        }
        // The current level 4 shows two of its three stars and the flag.
        MapLevelButton level4 = Object.FindObjectsOfType<MapLevelButton>().Single(b => b.levelNum == 4);
        Assert.Equal(new[] { true, true, false }, level4.stars.Select(s => s.activeSelf));
        Assert.True(level4.flag.activeSelf);

        // Clicking Level5 after Level2 leaves level 2 current. Level 2 then takes the current
        // spot_2, and level 4 falls back to spot_4 for its two stars.
        shown = Run("click Level2", "click Level5", "show");
        Assert.Equal(2, Player.I.CurrentLevel);
        Assert.Contains("Level2 sprite=spot_2", shown);
        Assert.Contains("Level4 sprite=spot_4", shown);
    }

    [Fact]
    public void Map_AnimatesTheEnvironmentOfOpenLevelsAndMovesTheClouds()
    {
        Map(Ann(4));
        // Clouds are sorted by index so each start position pairs with the right cloud after the
        // frames run.
        SkyCloud[] clouds = Object.FindObjectsOfType<SkyCloud>().OrderBy(c => c.index).ToArray();
        float[] from = clouds.Select(c => c.transform.position.x).ToArray();
        string shown = Run("frames 60", "show");
        // The environment of open level 3 is animating; level 10 is locked, so its environment is
        // not.
        Assert.Contains("Environment3 playing=", shown);
        Assert.DoesNotContain("Environment10 playing", shown);
        // Over 60 frames the four clouds move right by 60, 100, 140 and 180 units, each 40 more
        // than the one before. Rounding to two places absorbs float error.
        Assert.Equal(new[] { 60f, 100f, 140f, 180f }, clouds.Select((c, i) => MathF.Round(c.transform.position.x - from[i], 2)));
    }

    [Theory]
    [InlineData("Back", 4, "MainMenu")]
    [InlineData("PlayLevel", 4, "Game_temp")]
    [InlineData("PlayLevel", 50, "Comics06")]
    public void Map_LeavesThroughTheLoader(string button, int level, string scene)
    {
        // All 50 levels are opened, so level 50 can be played.
        Map(Ann(level, open: 50));
        Run("click " + button, "frames 16");
        Assert.Equal("Loader", Scene);
        Run("frames 2");
        Assert.Equal(scene, Scene);
    }

    [Theory]
    [InlineData(3, 1, "CrossPromo")]
    [InlineData(6, 0, "Map")]
    [InlineData(5, 0, null)]
    public void MapInterstitial_ShowsTheCrossPromoOnceElseTheMapAdPastLevel5(int level, int firstDone, string alias)
    {
        // Cases: with the first-level flag set at level 3, the cross-promo is shown; without it,
        // level 6 shows the "Map" interstitial and level 5 shows nothing.
        TestWorld.Reset(Ann(level, open: level, extra: "Ann_firtsLevelComplite=" + firstDone));
        var aliases = new List<string>();
        // The handler is subscribed after the reset and before the map is built, so it catches the
        // show the map starts.
        AdManager.Instance.OnInterstitialResult += r => aliases.Add(r.Alias + " " + r.Result);
        Via("MetaMap");
        Run("frames 5");
        Assert.Equal(alias == null ? new string[0] : new[] { alias + " Success" }, aliases);
        Assert.Equal(firstDone == 1, Player.I.crossPromoShow);
        // The first-level flag is cleared in every case, and crossPromoShow ends equal to whether
        // it had been set.
        Assert.False(Player.I.firtsLevelComplite);
    }

    // --- the store

    [Fact]
    public void Buy_WaitsForProductsAndUnlocksOnlyAPaidPurchase()
    {
        // Start, not Map, so the Buy button can be seen disabled before the store has answered.
        Start("MetaMap", Ann(4));
        Assert.Contains("  Buy kDisabled", Show());
        string shown = Run("frames 45", "show");
        Assert.Contains("  Buy kNormal", shown);
        Assert.Contains("  Restore kNormal", shown);

        // Purchases are not approved yet, so the level after the first five stays locked.
        Run("click Buy", "frames 45");
        Assert.Equal(0, Player.I.levelUnlock[5]);
        Assert.False(Player.I.isGameBought);

        UnityPurchasing.ApprovePurchasesInTest = true;
        shown = Run("click Buy", "frames 45", "show");
        // 49 ones and then a 0: buying opens levels 1 to 49 and leaves the last one locked.
        Assert.Equal(Enumerable.Repeat(1, 49).Append(0), Player.I.levelUnlock);
        Assert.True(Player.I.isGameBought);
        Assert.DoesNotContain("  Buy", shown);
        Assert.DoesNotContain("  Restore", shown);
        Assert.Contains("isGameBought=1", File.ReadAllLines("PlayerPrefs.txt"));
    }

    [Fact]
    public void Buy_PastLevel26SellsTheSecondProduct()
    {
        // At level 30 the Buy button sells the second product, and an approved purchase still
        // marks the game bought.
        Map(Ann(30, open: 30));
        UnityPurchasing.ApprovePurchasesInTest = true;
        Run("click Buy", "frames 45");
        Assert.True(Player.I.isGameBought);
    }

    [Fact]
    public void Map_OfABoughtGameHasNoStoreButtons()
    {
        Assert.DoesNotContain("  Buy", Map(Ann(4).Append("isGameBought=1").ToArray()));
    }

    [Fact]
    public void Restore_WithNothingBoughtLeavesTheLevelsLockedAndHidesTheOverlay()
    {
        Map(Ann(4));
        // The spinner covers the map while the restore runs and is gone 30 frames later.
        Assert.Contains("LoadingSpinner", Run("click Restore", "show"));
        Assert.DoesNotContain("LoadingSpinner", Run("frames 30", "show"));
        Assert.Equal(0, Player.I.levelUnlock[5]);
        Assert.False(Player.I.isGameBought);
    }

    // --- unlock a level

    [Fact]
    public void UnlockPanel_UnlocksTheLastLevelAfterARewardedVideo()
    {
        // Level 6 is not open (open defaults to 5), so the current level falls back to 5 and the
        // unlock panel is shown.
        Start("MetaMap", Ann(6));
        Assert.Equal(5, Player.I.CurrentLevel);
        // The video button stays disabled until a rewarded video has loaded, which takes 40 frames
        // here.
        Assert.Contains("UnlockVideo kDisabled", Show());
        string shown = Run("frames 40", "show");
        Assert.Contains("UnlockVideo kNormal", shown);
        Assert.Contains("UnlockBuy kNormal", shown);

        shown = Run("click UnlockVideo", "frames 5", "show");
        Assert.Equal(1, Player.I.levelUnlock[5]);
        Assert.Equal(6, Player.I.CurrentLevel);
        Assert.DoesNotContain("UnlockLevelsPanel", shown);
        // The unlocked level 6 becomes current and shows the current-level spot_2.
        Assert.Contains("Level6 sprite=spot_2", shown);
    }

    [Fact]
    public void UnlockPanel_AfterALeftVideoAndASecondShow_UnlocksOnce()
    {
        Map(Ann(6));
        // The first video is left before its end, which counts as a skip and must not unlock the
        // level.
        GoogleMobileAds.Api.RewardBasedVideoAd.CloseBeforeEnd = true;
        Run("click UnlockVideo", "frames 2");
        Assert.Equal(0, Player.I.levelUnlock[5]);

        GoogleMobileAds.Api.RewardBasedVideoAd.CloseBeforeEnd = false;
        Run("click UnlockClose");
        // The panel is reopened directly through the window manager, for a second show.
        wqSingleWindowManager.Instance.wndManager.ShowWnd("UnlockLevelsPanel");
        Assert.Contains("UnlockVideo kNormal", Run("frames 40", "show"));
        string logged = Logged(() => Run("click UnlockVideo", "frames 5"));
        // Exactly one success line: the skipped first video does not report a second success when
        // the later video ends.
        Assert.Single(logged.Split('\n'), l => l.StartsWith("log: Video show success"));
        Assert.Equal(1, Player.I.levelUnlock[5]);
    }

    [Fact]
    public void UnlockPanel_ClosedLeavesTheLevelLocked()
    {
        Map(Ann(6));
        string shown = Run("click UnlockClose", "show");
        Assert.DoesNotContain("UnlockLevelsPanel", shown);
        Assert.Equal(0, Player.I.levelUnlock[5]);
        Assert.Equal(5, Player.I.CurrentLevel);
    }

    // --- the MPC build's website button

    private static byte[] Png(int width, int height) => new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }
        .Concat(BitConverter.GetBytes(width).Reverse()).Concat(BitConverter.GetBytes(height).Reverse()).ToArray();

    [Fact]
    public void MpcButton_OpensTheWebsiteNamedInFsdata()
    {
        // The fsdata folder holds the website link and the two logo images, written here before
        // the menu starts.
        TestWorld.Reset(Ann(2));
        Directory.CreateDirectory("fsdata");
        File.WriteAllText("fsdata/website.url", "URL=https://example.test\n");
        File.WriteAllBytes("fsdata/logo_na.png", Png(120, 40));
        File.WriteAllBytes("fsdata/logo_a.png", Png(130, 44));
        Via("MainMenu", "isMPC_build true");
        Assert.Contains("MPCButton", Run("frames 5", "show"));
        // The button takes the size of the logo_na image, 120 by 40.
        Assert.Equal(new Vector2(120, 40), (Vector2)Object.FindObjectOfType<MPCbutton>().transform.localScale);
        Assert.Contains("log: Application.OpenURL: https://example.test", Logged(() => Run("click MPCButton")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MpcButton_HidesWithoutItsFsdataFiles(bool urlOnly)
    {
        TestWorld.Reset(Ann(2));
        // With urlOnly false there is no fsdata folder at all; with true the link exists but both
        // logos are missing. The button is hidden either way.
        if (urlOnly)
        {
            Directory.CreateDirectory("fsdata");
            File.WriteAllText("fsdata/website.url", "URL=https://example.test");
        }
        Via("MainMenu", "isMPC_build true");
        Assert.DoesNotContain("MPCButton", Run("frames 5", "show"));
    }
}
