using System;
using System.IO;

/// <summary>
/// Where the repository's folders are, found from the test's own folder.
/// </summary>
static class Paths
{
    public static readonly string Root = FindRoot();
    public static string Assets { get { return Path.Combine(Root, "Assets"); } }

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "WordPuzzle.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
