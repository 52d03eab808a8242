using System;
using System.IO;
using System.Reflection;
using Cyvatix.Ad;
using Cyvatix.Core;
using Cyvatix.StoreCore;
using UnityEngine;

// A fresh world for a test that starts the game: no objects, no ad or store service, and a new
// empty current folder (where PlayerPrefs.txt and fsdata live), optionally with saved prefs.
public static class TestWorld
{
    public static void Reset(params string[] prefs)
    {
        Frames.Reset();
        typeof(AdManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(Singleton<StoreManager>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
        if (prefs.Length > 0)
        {
            File.WriteAllLines("PlayerPrefs.txt", prefs);
        }
    }
}
