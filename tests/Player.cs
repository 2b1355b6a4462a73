using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Runs the host example as a player or level designer does: one run per call, typed commands on
/// its standard input, PlayerPrefs kept in a folder of this player's own between runs.
/// </summary>
sealed class Player : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "wordpuzzle-" + Guid.NewGuid().ToString("N"));
    readonly string start;

    public string Prefs { get { return Path.Combine(folder, "prefs"); } }
    public string Data { get; private set; } = Paths.Assets;

    public Player(string start = "game")
    {
        this.start = start;
        Directory.CreateDirectory(folder);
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
        foreach (string arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Host.dll"), start, "--prefs", Prefs, "--data", Data, "--seed", seed.ToString() })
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
