/*
 * Drives the game through scripted sessions that share one data folder, with each Game.Play call
 * returning the printed output, and checks what a later session reads back from the files an
 * earlier one left. Saved opens the save file directly and reads a private field of the
 * deserialized SaveData by reflection, so a test can check stored values without going through the
 * game's loader. The tests cover quitting and reloading, falling back to backups when the save is
 * corrupt, where the stored time comes from, and restoring a save given as bytes into another
 * folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// Progress kept: saving and reloading, backups, the time at load and the save as bytes.
/// </summary>
public class PersistenceTests
{
    private const string Shows = "show MiningCanvas/UI/XPText\nshow CombatCanvas/UI/Weapon/Text\nshow CombatCanvas/UI/LevelText\nshow SmithingCanvas/MetalsPanel/Text\n"
        + "click MiningCanvas ClickSettings\nwait 0.1\nshow MiningCanvas/UI/Settings/MusicSlider\n";

    /// <summary>
    /// Deserializes Saves/save.binary in the given folder and returns the named non-public instance
    /// field; with a misspelled field name, GetField returns null and the call throws.
    /// </summary>
    private static object Saved(string folder, string field)
    {
        using (FileStream file = File.OpenRead(Path.Combine(folder, "Saves", "save.binary")))
        {
            object data = new BinaryFormatter().Deserialize(file);
            return typeof(SaveData).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data);
        }
    }

    [Fact]
    public void QuittingSavesWithBackupsAndAnUnreadableSaveFallsBackToABackup()
    {
        string folder = Game.NewDataFolder();
        // The first session mines, smiths, fights, sets the music slider to 0.3 and ends with the
        // Shows lines before quitting, so the save holds progress on every canvas and a volume
        // other than the default.
        string played = Game.Play("wait 1\n" + Game.MineStones(10) + "wait 3\n" + Game.Taps("SmithingCanvas", 10) + "wait 1\n" + Game.Taps("CombatCanvas", 10)
            + "wait 1.5\n" + Game.Taps("CombatCanvas", 10) + "wait 1.5\nclick MiningCanvas ClickSettings\nwait 0.1\nset MiningCanvas/UI/Settings/MusicSlider Slider.value 0.3\n"
            + "click MiningCanvas/UI/Settings MusicVolumeChange\nclick MiningCanvas ClickSettings\n" + Shows + "quit\n", folder);
        Assert.True(File.Exists(Path.Combine(folder, "Saves", "save.binary")));
        Assert.True(File.Exists(Path.Combine(folder, "Saves", "backup_1.binary")));
        // Everything from the first XPText line on is the output of Shows; each later session must
        // end with the same text, which shows the same values came back.
        string shown = played.Substring(played.IndexOf("XPText:"));

        string reloaded = Game.Play("wait 1\n" + Shows, folder);
        Assert.DoesNotContain("Save data not found", reloaded);
        Assert.EndsWith(shown, reloaded);

        // Overwriting the save with plain text leaves backup_1 intact, so the load should report
        // attempt 0 and restore from the backup; pausing and resuming then writes a fresh save,
        // seen as SAVED just before the shown values.
        File.WriteAllText(Path.Combine(folder, "Saves", "save.binary"), "not a save");
        string fallback = Game.Play("wait 1\npause\nresume\n" + Shows, folder);
        Assert.Contains("SAVED\nXPText:", fallback);
        Assert.Contains("Load attempt 0\n", fallback);
        Assert.DoesNotContain("Save data not found", fallback);
        Assert.EndsWith(shown, fallback);

        // With the save unreadable and every backup removed, nothing is left to load from and the
        // game starts over.
        File.WriteAllText(Path.Combine(folder, "Saves", "save.binary"), "not a save");
        foreach (string backup in Directory.GetFiles(Path.Combine(folder, "Saves"), "backup_*"))
        {
            File.Delete(backup);
        }
        Assert.Contains("Save data not found - starting new game.", Game.Play("wait 1\nshow MiningCanvas/UI/XPText\n", folder));

        // The save and every backup, up to the last, unreadable: a new game all the same.
        File.WriteAllText(Path.Combine(folder, "Saves", "save.binary"), "not a save");
        for (int i = 1; i <= 9; i++)
        {
            File.WriteAllText(Path.Combine(folder, "Saves", "backup_" + i + ".binary"), "not a save");
        }
        Assert.Contains("Save data not found - starting new game.\nUnable to get internet time.\nXPText: Text \"XP: 0\"", Game.Play("wait 1\nshow MiningCanvas/UI/XPText\n", folder));
    }

    [Fact]
    public void TheTimeAtLoadComesFromTheTimeServerElseTheSystemClock()
    {
        string folder = Game.NewDataFolder();
        // The time server is started with a fixed date header; the stored dateTime, converted to
        // UTC, must fall within five seconds after that instant.
        string synced = Game.Play("wait 1\nquit\n", folder, IdleTimeTests.StartTimeServer("Tue, 01 Jan 2030 12:00:00 GMT"));
        Assert.DoesNotContain("Unable to get internet time.", synced);
        Assert.True((bool)Saved(folder, "timeSynced"));
        TimeSpan offset = ((DateTime)Saved(folder, "dateTime")).ToUniversalTime() - new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        Assert.InRange(offset.TotalSeconds, 0, 5);

        Stopwatch watch = Stopwatch.StartNew();
        // Nothing listens on port 1, so the request fails; the stopwatch bounds how long the load
        // waits, and the stored time then follows the local clock.
        string unanswered = Game.Play("wait 1\nquit\n", folder, "http://localhost:1/");
        Assert.InRange(watch.Elapsed.TotalSeconds, 0, 5);
        Assert.Contains("Unable to get internet time.", unanswered);
        Assert.False((bool)Saved(folder, "timeSynced"));
        Assert.InRange((DateTime.Now - (DateTime)Saved(folder, "dateTime")).TotalSeconds, -5, 60);
    }

    [Fact]
    public void TheSaveAsBytesRestoresOnAnotherDataFolder() => Isolated.Run(typeof(PersistenceTests), nameof(CloudSave));

    /// <summary>
    /// Run through Isolated.Run from the fact above. Three mined stones bring XP to 3.06 and two
    /// more bring it to 5.1, so finding 3.06 after the load shows the state in the bytes replaced
    /// the live one.
    /// </summary>
    private static void CloudSave()
    {
        Game.Boot();
        Game.Run("wait 1\n" + Game.MineStones(3));
        ResourceManager.AddMetal(1, 7);
        // A caller that keeps its SaveData saves the same stock each time.
        SaveData kept = new SaveData();
        kept.GetSaveData();
        byte[] bytes = kept.GetSaveData();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Saves", "save.binary")));
        Game.Run(Game.MineStones(2));
        Assert.Equal(5.1, MiningScript.XP, 6);
        GameObject before = GameObject.Find("MiningCanvas");

        string other = Game.NewDataFolder();
        // Pointing PERSISTENT_DATA_PATH at a new folder before loading shows that LoadFromFile
        // writes save.binary under the folder that is current at load time.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", other);
        new SaveData().LoadFromFile(bytes);
        Assert.Equal(3.06, MiningScript.XP, 6);
        Assert.Equal(7, ResourceManager.GetMetalCount(1));
        Assert.True(File.Exists(Path.Combine(other, "Saves", "save.binary")));
        string output = Game.Run("wait 0.1\nshow MiningCanvas/UI/XPText\n");
        // A different MiningCanvas object means loading reloaded the scene instead of patching the
        // one already running.
        Assert.True(before != GameObject.Find("MiningCanvas"));
        Assert.Contains("XPText: Text \"XP: 3.06\"", output);
    }
}
