/*
 * Checks the Data serializer and its loader in three ways. A Root built in code must survive a
 * DataBuilder write and read field for field. A hand-written byte stream must yield its packed
 * letters and get past an unknown field. The shipped asset files must load through
 * DataContainer<Root>.Data. The class joins the xUnit collection named on it, so its tests never
 * run in parallel with the other tests of that collection, and the last test changes the static
 * Application.dataPath.
 */
using System.IO;
using Data;
using UnityEngine;
using Xunit;

[Collection("Engine in this process")]
public class DataTests
{
    static T RoundTrip<T>(T value) where T : class
    {
        // Separate builders write and read, so nothing one builder keeps from writing can make the
        // read pass; the stream is rewound below because writing leaves it at its end.
        using (MemoryStream stream = new MemoryStream())
        {
            new DataBuilder().Serialize(stream, value);
            stream.Position = 0;
            return (T)new DataBuilder().Deserialize(stream, null, typeof(T));
        }
    }

    [Fact]
    public void DataBuilderWritesARootAndReadsItBackFieldForField()
    {
        // Every field gets a non-default value (isSpecialLevel true, for one), so a field dropped
        // by either side shows up as a mismatch.
        Level level = new Level
        {
            width = 8, height = 5, answers = "3,11/4,5", words = new[] { "SHOE", "HOST" }, spellings = new[] { 'E', 'H', 'O' },
            isSpecialLevel = true, bonus = new[] { "SHE", "16,24,32", "3,22,27" }, visibleanswers = "0,1", visiblewords = new[] { "AB" },
            packIndex = 3, levelIndex = 2, key = "Level_3_2"
        };
        Root root = new Root
        {
            gameData = new GameData { key = "GameData" },
            packs = new[] { new Pack { name = "Cream", index = 3, desc = "pair", reward = 25, levels = new[] { level }, key = "Pack_3" } },
            packBundle = new PackBundle { bundlenames = new[] { "Cookie", "Pie" }, bundledesc = new[] { "a", "b" }, bundlecount = new[] { 4, 8 }, key = "PackBundle" }
        };

        Root read = RoundTrip(root);

        Assert.Equal("GameData", read.gameData.key);
        Pack pack = Assert.Single(read.packs);
        Assert.Equal(("Cream", 3, "pair", 25, "Pack_3"), (pack.name, pack.index, pack.desc, pack.reward, pack.key));
        Level l = Assert.Single(pack.levels);
        Assert.Equal((8, 5, "3,11/4,5", true, "0,1", 3, 2, "Level_3_2"), (l.width, l.height, l.answers, l.isSpecialLevel, l.visibleanswers, l.packIndex, l.levelIndex, l.key));
        // Assert.Equal compares arrays element by element, so the copies only need to match in
        // content.
        Assert.Equal(level.words, l.words);
        Assert.Equal(level.spellings, l.spellings);
        Assert.Equal(level.bonus, l.bonus);
        Assert.Equal(level.visiblewords, l.visiblewords);
        Assert.Equal(root.packBundle.bundlenames, read.packBundle.bundlenames);
        Assert.Equal(root.packBundle.bundledesc, read.packBundle.bundledesc);
        Assert.Equal(root.packBundle.bundlecount, read.packBundle.bundlecount);
        Assert.Equal("PackBundle", read.packBundle.key);
    }

    [Fact]
    public void DataBuilderReadsPackedLettersAndSkipsUnknownFields()
    {
        // Field 5 packed (two letters in one block), then an unknown field 50 holding 7.
        byte[] bytes = { 0x2A, 0x02, (byte)'W', (byte)'H', 0x90, 0x03, 0x07, 0x08, 0x03 };
        using (MemoryStream stream = new MemoryStream(bytes))
        {
            Level level = (Level)new DataBuilder().Deserialize(stream, null, typeof(Level));
            Assert.Equal(new[] { 'W', 'H' }, level.spellings);
            Assert.Equal(3, level.width);
        }
    }

    [Fact]
    public void TheShippedDataLoadsThroughDataContainer()
    {
        // Application.dataPath is static, so this setting stays for every later test in the
        // process.
        Application.dataPath = Paths.Assets;
        Root root = DataContainer<Root>.Data;

        Assert.True(root.packs.Length > 7);
        Assert.Equal(root.packs.Length, System.Linq.Enumerable.Sum(root.packBundle.bundlecount));
        Level first = root.packs[0].levels[0];
        Assert.Equal((3, 3, "3,4,5/2,5,8"), (first.width, first.height, first.answers));
        Assert.Equal(new[] { 'W', 'H', 'O' }, first.spellings);
        Assert.Contains(root.packs, p => p.name == "Apple");
        Assert.Contains(root.packs, p => p.name == "Pumpkin");
    }
}
