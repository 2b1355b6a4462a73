using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Runs the host example as a player or level designer does: one run per call, typed commands on
/// its standard input, PlayerPrefs kept in a folder of this player's own between runs.
/// </summary>
sealed class Player : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "wordpuzzle-" + Guid.NewGuid().ToString("N"));
    readonly string start;

    public string PrefsFolder { get { return Path.Combine(folder, "prefs"); } }
    public string Data { get; private set; } = Paths.Assets;

    public Player(string start = "game")
    {
        this.start = start;
        Directory.CreateDirectory(folder);
    }

    /// <summary>Sets PlayerPrefs before the next run, as earlier play would have left them.</summary>
    public Player Prefs(params (string key, object value)[] values)
    {
        string file = Path.Combine(PrefsFolder, "PlayerPrefs.json");
        JObject prefs = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject { ["ints"] = new JObject(), ["floats"] = new JObject(), ["strings"] = new JObject() };
        foreach ((string key, object value) in values)
        {
            foreach (string kind in new[] { "ints", "floats", "strings" }) ((JObject)prefs[kind]).Remove(key);
            string section = value is int ? "ints" : value is float ? "floats" : "strings";
            object stored = value is int || value is float || value is string ? value : JsonConvert.SerializeObject(value);
            prefs[section][key] = JToken.FromObject(stored);
        }
        Directory.CreateDirectory(PrefsFolder);
        File.WriteAllText(file, prefs.ToString());
        return this;
    }

    /// <summary>A player back for another day who has cleared everything before the given pack
    /// and level (0-based), with the daily reward of today taken.</summary>
    public Player Returning(int pack, int level, int levelsPerPack = 2, int packsPerBundle = 4)
    {
        Prefs(("FIRST_PLAY", 1), ("PriveLio.BMPlatform.launched", 1), ("UPDATE_KEY", 1), ("0/0", 1), ("cookijar", 1),
            ("REWARD_TODAY", DateTime.Now.ToString("yyyy-MM-dd")), ("REWARD_COUNT", 1),
            ("RECORD_GameData", new { currentPackIndex = pack, currentLevelIndex = level }),
            ("RECORD_PackBundle", new { lastClearBundle = pack / packsPerBundle - 1 }));
        for (int p = 0; p <= pack; p++)
        {
            if (p < pack) Prefs(("RECORD_Pack_" + p, new { isClearPack = true, isClearAnimation = true }));
            for (int l = 0; l < (p < pack ? levelsPerPack : level); l++) Prefs(("RECORD_Level_" + p + "_" + l, new { isClear = true }));
        }
        return this;
    }

    /// <summary>Gives this player a copy of the Assets folder of its own to write into.</summary>
    public Player WithOwnAssets()
    {
        Data = Path.Combine(folder, "Assets");
        foreach (string file in Directory.GetFiles(Paths.Assets, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(Data, Path.GetRelativePath(Paths.Assets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return this;
    }

    /// <summary>One run of the host with these commands; returns what it printed, which must hold
    /// no exception.</summary>
    public string Run(string commands, int seed = 1)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Host.dll"), start, "--prefs", PrefsFolder, "--data", Data, "--seed", seed.ToString() })
        {
            info.ArgumentList.Add(arg);
        }
        using (Process process = Process.Start(info))
        {
            process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
            process.StandardInput.Close();
            System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal("", errors.Result);
            Assert.DoesNotContain("Exception", output);
            return output;
        }
    }

    /// <summary>What each screen command showed, in order.</summary>
    public static string[] Screens(string output)
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
            System.Linq.Enumerable.Skip(output.Split("> screen"), 1), s => s.Split("\n> ")[0]));
    }

    public static string LastScreen(string output)
    {
        return System.Linq.Enumerable.Last(Screens(output));
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }
}
