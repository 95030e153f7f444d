using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: keeps PlayerPrefs in a file between launches, launches the game and reads one
/// command a line from standard input until the game quits or the input ends.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "traffic-racer", "PlayerPrefs.json");
        PlayerPrefs.UseFile(prefs);
        Engine.Output = Console.WriteLine;
        Commands.Launch();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output != null) Console.Write(output);
            PlayerPrefs.Save();
        }
        PlayerPrefs.Save();
        Commands.Server.Dispose();
    }
}
