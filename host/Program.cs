using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The example program that plays Unity's part for the game: it starts the game (scene Empty) or
/// the level editor (scene Edit) on the engine stand-in and turns typed lines into a player's or a
/// level designer's input, one command a line. Usage:
///   Host game|edit [--prefs FOLDER] [--data ASSETS] [--seed N]
/// --prefs names the folder that keeps PlayerPrefs between runs (default .run/prefs), --data the
/// Assets folder (default Assets), --seed fixes the random numbers.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        string start = null, prefs = Path.Combine(".run", "prefs"), data = "Assets";
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--prefs": prefs = args[++i]; break;
                case "--data": data = args[++i]; break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                default: start = args[i]; break;
            }
        }
        if (start != "game" && start != "edit")
        {
            Console.Error.WriteLine("usage: Host game|edit [--prefs FOLDER] [--data ASSETS] [--seed N]");
            return 2;
        }

        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.Folder = prefs;
        Application.dataPath = data;
        Prefabs.Register();
        Engine.LoadScene(start == "game" ? "Empty" : "Edit");
        Engine.Run(1f);

        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Commands.Run(line);
        }
        PlayerPrefs.Save();
        return 0;
    }
}
