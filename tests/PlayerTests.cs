/*
 * Checks that player profiles survive a save and a reload, that each profile keeps its own
 * progress, and that the bought flag carries over. Each test moves the current folder to a new
 * temporary one, so the PlayerPrefs.txt that Save writes lands there. Frames.Reset runs before and
 * after each test. Calling it in the middle of a test makes Player.I return a new instance, which
 * has to read its state back from that file.
 */
using System;
using System.IO;
using TimeManagerEngine;
using UnityEngine;
using Xunit;

// Player keeps profiles in the PlayerPrefs file of the current folder: each test runs in its own
// temporary folder.
public class PlayerTests : IDisposable
{
    /// <summary>
    /// Captured at construction so Dispose can put the current folder back after the test has
    /// changed it.
    /// </summary>
    private readonly string m_OldDir = Environment.CurrentDirectory;
    /// <summary>
    /// A random name under the temp path gives each test instance its own empty folder, so no test
    /// sees another's saved prefs.
    /// </summary>
    private readonly string m_Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public PlayerTests()
    {
        Directory.CreateDirectory(m_Dir);
        Environment.CurrentDirectory = m_Dir;
        Frames.Reset();
    }

    public void Dispose()
    {
        // Reset runs while the temporary folder is still current, and before it is deleted.
        Frames.Reset();
        Environment.CurrentDirectory = m_OldDir;
        // The recursive delete also removes the PlayerPrefs.txt that Save wrote.
        Directory.Delete(m_Dir, true);
    }

    [Fact]
    public void NewProfileSavedIsReadBackByAFreshPlayer()
    {
        Player first = Player.I;
        Assert.Empty(first.Ids);
        Assert.Null(first.SelectedId);
        string changed = null;
        first.event_selectedIdChanged += id => changed = id;

        first.AddPlayer("Ann");
        Assert.Equal("Ann", changed);
        Assert.Equal(1, first.MaxAvailableLevel);
        Assert.Equal(1, first.CurrentLevel);
        // A new profile opens the first five levels and not the sixth; compare the bought case
        // below, where every entry is 1.
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 0 }, first.levelUnlock[0..6]);
        Assert.Equal(50, first.levelStars.Length);
        Assert.Equal(6, first.comicsShowed.Length);
        first.levelStars[0] = 3;
        first.comicsShowed[0] = 1;
        first.firtsLevelComplite = true;
        first.Save();
        Assert.True(File.Exists(Path.Combine(m_Dir, "PlayerPrefs.txt")));

        // After the reset, Player.I yields a new object (asserted next), so every following value
        // must come from the saved file.
        Frames.Reset();
        Player fresh = Player.I;
        Assert.NotSame(first, fresh);
        Assert.Equal(new[] { "Ann" }, fresh.Ids);
        Assert.Equal("Ann", fresh.SelectedId);
        Assert.Equal(1, fresh.MaxAvailableLevel);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 0 }, fresh.levelUnlock[0..6]);
        Assert.Equal(3, fresh.levelStars[0]);
        Assert.Equal(1, fresh.comicsShowed[0]);
        Assert.True(fresh.firtsLevelComplite);
        // crossPromoShow is never set here, so it must still read false after the round trip.
        Assert.False(fresh.crossPromoShow);
    }

    [Fact]
    public void EachProfileKeepsItsOwnProgressAndDeleteSelectsAnother()
    {
        Player.I.AddPlayer("Ann");
        Player.I.MaxAvailableLevel = 7;
        // Adding Bob selects him, and his level starts at 1, apart from the 7 just given to Ann.
        Player.I.AddPlayer("Bob");
        Assert.Equal("Bob", Player.I.SelectedId);
        Assert.Equal(1, Player.I.MaxAvailableLevel);

        Player.I.SelectPlayer("Ann");
        Assert.Equal(7, Player.I.MaxAvailableLevel);

        string changed = null;
        Player.I.event_selectedIdChanged += id => changed = id;
        // Deleting the selected profile (Ann) selects the one left, raises the change event with
        // "Bob", and shows Bob's progress.
        Player.I.DeletePlayer();
        Assert.Equal(new[] { "Bob" }, Player.I.Ids);
        Assert.Equal("Bob", Player.I.SelectedId);
        Assert.Equal("Bob", changed);
        Assert.Equal(1, Player.I.MaxAvailableLevel);
    }

    [Fact]
    public void BoughtFlagIsKeptAndANewProfileThenHasEveryLevelOpen()
    {
        Player.I.isGameBought = true;
        // Saving through PlayerProfile.I is enough for the flag to survive the following reset.
        PlayerProfile.I.Save();

        Frames.Reset();
        Assert.True(Player.I.isGameBought);
        Player.I.AddPlayer("Ann");
        // With the game bought, every unlock entry of a new profile is 1, including the sixth,
        // which is 0 otherwise.
        Assert.All(Player.I.levelUnlock, unlock => Assert.Equal(1, unlock));
    }
}
