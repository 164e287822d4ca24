using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the start: as a separate process, as the player does, or inside the
/// process of a test run by Isolated, where a test's own call must reach a stand-in.
/// </summary>
public static class Game
{
    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ttt-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Runs the start with these commands on its input and returns what it printed.
    /// </summary>
    public static string Play(string commands, string dataFolder = null, string timeServer = null)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.Environment["PERSISTENT_DATA_PATH"] = dataFolder ?? NewDataFolder();
        start.Environment.Remove("TIME_SERVER_URL");
        start.Environment["RANDOM_SEED"] = "1";
        if (timeServer != null)
        {
            start.Environment["TIME_SERVER_URL"] = timeServer;
        }
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(commands.Replace("\r", ""));
            process.StandardInput.Close();
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.DoesNotContain("Exception", output);
            Assert.Equal("", error.Result);
            return output;
        }
    }

    /// <summary>
    /// Starts the game inside the test process, on a new data folder, past the title.
    /// </summary>
    public static void Boot(string dataFolder = null)
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataFolder ?? NewDataFolder());
        Environment.SetEnvironmentVariable("RANDOM_SEED", "1");
        Scenes.Register();
        EngineHost.LoadScene(0);
        Run("wait 0.2");
    }

    /// <summary>
    /// Starts the game inside the test process from a save holding what setup sets, as a game
    /// played that far would.
    /// </summary>
    public static void BootFromSave(Action setup)
    {
        string folder = NewDataFolder();
        Boot(folder);
        setup();
        new SaveData().Save();
        Boot(folder);
    }

    /// <summary>
    /// Commands that tap the object at this path n times.
    /// </summary>
    public static string Taps(string path, int n)
    {
        return new StringBuilder().Insert(0, "tap " + path + "\n", n).ToString();
    }

    /// <summary>
    /// Commands that break n stones, ten taps each, waiting for the next one between.
    /// </summary>
    public static string MineStones(int n)
    {
        return new StringBuilder().Insert(0, Taps("MiningCanvas", 10) + "wait 1.1\n", n).ToString();
    }

    /// <summary>
    /// Commands for the game inside the test process; returns what they printed.
    /// </summary>
    public static string Run(string commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in commands.Split('\n'))
            {
                Host.Execute(line, output);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }
}
