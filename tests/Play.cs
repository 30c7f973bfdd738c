using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Every test plays the one scene of the engine stand-in, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene on settings of its own and plays typed commands on it, as a player
/// of the example would.
/// </summary>
public static class Play
{
    /// <summary>
    /// Points the saved settings at a new file that holds nothing yet.
    /// </summary>
    public static void NewSettings()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "PlayerPrefs-" + Guid.NewGuid() + ".txt");
    }

    /// <summary>
    /// Runs the commands in order and returns the screen after the last one.
    /// </summary>
    public static string Commands(SceneHost host, params string[] commands)
    {
        string Screen = host.Show();
        foreach (string Command in commands)
        {
            Screen = host.Run(Command);
        }
        return Screen;
    }

    /// <summary>
    /// The label under colour box number box, its lines joined by spaces.
    /// </summary>
    public static string Label(string screen, int box)
    {
        return Regex.Match(screen, " " + box + @"\*?\[([^\]]*)\]").Groups[1].Value;
    }

    /// <summary>
    /// Commands that paint colour 2 on every cell whose row and column add up to an odd number,
    /// over the start's colour 1.
    /// </summary>
    public static string[] Checkerboard()
    {
        string[] Painted = new string[16];
        Painted[0] = "color 2";
        int Index = 1;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                if ((i + j) % 2 == 1)
                {
                    Painted[Index] = "paint " + i + " " + j;
                    Index++;
                }
            }
        }
        return Painted;
    }
}
