using System;
using UnityEngine;

/// <summary>
/// The start: what Unity does for this game. It loads the title scene, then reads the player's
/// commands, one a line, until "quit" or the end of the input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.LoadScene(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line, Console.Out))
            {
                return;
            }
        }
        Host.Execute("quit", Console.Out);
    }
}
