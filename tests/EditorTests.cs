/*
 * Drives the level editor end to end: each test creates a Player for the edit scene and runs a
 * semicolon-separated script of set, gui, click, tap, swipe, hold, release, wait and screen
 * commands. It then checks the screen dumps that Player.Screens returns in order, one per screen
 * command, or the files written under player.Data. A Player keeps its state between Run calls, so
 * a later script carries on where the earlier one stopped, and each Player is disposed at the end
 * of its test.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The level editor's jobs, each run from the Unity scene Edit with the host's typed input.
/// </summary>
public class EditorTests
{
    /// <summary>
    /// ARM,TOY,CAT cross only with CAT first and TOY on CAT's T, so the layout needs the last word
    /// tried first and the search stepping back to an earlier word. HOME,HOE,HEM cannot cross.
    /// </summary>
    [Fact]
    public void NewBoardChangeBoardAndMakeSpellingLayOutTheTypedWordsAndTheirWheel()
    {
        using (Player player = new Player("edit").WithOwnAssets())
        {
            string[] screens = Player.Screens(player.Run("set EditBoard.LevelWords ARM,TOY,CAT;gui NewBoard;screen;gui ChangeBoard;"
                + "click TOY 2;gui MakeSpelling;screen;set EditBoard.LevelWords HOME,HOE,HEM;gui NewBoard;gui ChangeBoard;screen"));
            // NewBoard lays each word on its own row from 0,0, uncrossed, and the wheel starts
            // with the letters in order of first use, so the A and T of CAT are not repeated.
            Assert.Contains("level: 25\n  board from 0,0:\n    A R M\n    T O Y\n    C A T\n", screens[0]);
            Assert.Contains("wheel: A R M T O Y C", screens[0]);
            // ARM runs down column 1 from CAT's A and TOY down column 2 from CAT's T, so CAT alone
            // lies across row 0.
            Assert.Contains("    C A T\n    . R O\n    . M Y\n", screens[1]);
            Assert.Contains("word TOY VERTICAL at 2,0 visible", screens[1]);
            Assert.Contains("wheel: C A T R M", screens[1]);
            // With no crossing found, ChangeBoard leaves these words stacked, and the shorter ones
            // are padded with dots to the width of HOME.
            Assert.Contains("    H O M E\n    H O E .\n    H E M .\n", screens[2]);
        }
    }

    [Fact]
    public void ASavedLevelReadsBackAndPlaysWithItsWords()
    {
        using (Player player = new Player("edit").WithOwnAssets().Returning(0, 0))
        {
            player.Run("set EditBoard.LevelWords WHO,HOW;gui NewBoard;gui ChangeBoard;gui SaveLevel");
            // answers lists each word's cells as row times width plus column: WHO fills 0,1,2 in
            // row 0, and HOW runs down column 1 through 1, 4 and 7.
            Assert.Equal("{\"isSpecialLevel\":false,\"width\":3,\"height\":3,\"answers\":\"0,1,2/1,4,7\",\"words\":[\"WHO\",\"HOW\"],"
                + "\"spellings\":[\"W\",\"H\",\"O\"],\"packIndex\":0,\"levelIndex\":0}", File.ReadAllText(Path.Combine(player.Data, "Data/text/levels/25.txt")));

            string[] screens = Player.Screens(player.Run("set EditBoard.LevelID 25;gui ReadLevel;screen;gui Play;wait 2;tap OnPlay;wait 2;"
                + "screen;swipe WHO;wait 2;swipe HOW;wait 7;screen"));
            Assert.Contains("board from 0,0:\n    W H O\n    . O .\n    . W .\n  word WHO HORIZONTAL at 0,0\n  word HOW VERTICAL at 1,0\n", screens[0]);
            Assert.Contains("popups: PlayPopup", screens[1]);
            Assert.Contains("board:\n    _ _ _\n    . _ .\n    . _ .\n  wheel: W H O", screens[1]);
            Assert.Contains("popups: ClearPopup", screens[2]);
            Assert.Contains("board:\n    W H O\n    . O .\n    . W .", screens[2]);
        }
    }

    /// <summary>
    /// After ChangeBoard the cells of row 0 are pieces that served in the first board's words, and
    /// the clicks with Q held land on them.
    /// </summary>
    [Fact]
    public void WordsAreSelectedMovedRotatedMarkedAndTheWheelAndBonusWordAreEdited()
    {
        using (Player player = new Player("edit").WithOwnAssets())
        {
            string[] screens = Player.Screens(player.Run("set EditBoard.LevelWords WHO,HOW;gui NewBoard;gui ChangeBoard;click HOW;screen;"
                + "hold q;click 4,0;release q;click HOW 1;click WHO 2;tap OnMoveSpelling 0;tap OnMoveSpelling 2;screen;"
                + "hold q;click 0,0 1;click 1,0 1;release q;gui MakeBonusWord;screen;gui RemoveBonusWord;screen;"
                + "set EditBoard.LevelWords HOME,HOE,HEM;gui NewBoard;gui ChangeBoard;click HOME;click HEM;hold q;click 0,13;click 0,12;release q;screen"));
            Assert.Contains("word HOW VERTICAL at 1,0 selected", screens[0]);
            Assert.Contains("board from 0,0:\n    W H O . H O W\n  word WHO HORIZONTAL at 0,0 visible\n  word HOW HORIZONTAL at 4,0\n"
                + "  wheel: O H W", screens[1]);
            // Cells 0,0 and 1,0 hold W and H, so the two Q-held clicks on them build the bonus
            // word WH.
            Assert.Contains("bonusWord: \"WH\"", screens[2]);
            Assert.Contains("word WH HORIZONTAL at 12,14 bonus", screens[2]);
            // RemoveBonusWord clears both the bonusWord field and the word marked bonus.
            Assert.DoesNotContain("bonus", screens[3]);
            // HEM two rows under HOME would land past the last row from 0,13, so only 0,12 moves both.
            Assert.Contains("    H O M E\n    . . . .\n    H E M .\n  word HOME HORIZONTAL at 0,12\n", screens[4]);
        }
    }

    [Fact]
    public void MakePackageWritesThePacksOfPackInfoWithTheirLevelFiles()
    {
        using (Player player = new Player("edit").WithOwnAssets())
        {
            player.Run("gui MakePackage");
            JArray packs = JArray.Parse(File.ReadAllText(Path.Combine(player.Data, "Data/text/Pack.txt")));
            // Twelve packs are written; packs[3] is Cream, and its level 0 records packIndex 3,
            // its own position in the array.
            Assert.Equal(12, packs.Count);
            JToken pack = packs[3];
            Assert.Equal("Cream", (string)pack["name"]);
            Assert.Equal(25, (int)pack["reward"]);
            // Assert.Single with a predicate fails unless exactly one level has levelIndex 0.
            JToken level = Assert.Single(pack["levels"], l => (int)l["levelIndex"] == 0);
            Assert.Equal(3, (int)level["packIndex"]);
            Assert.Equal(new[] { "SHOE", "HOST", "THE" }, level["words"].ToObject<string[]>());
        }
    }

    [Fact]
    public void ChangeModeSwitchesTheDataSetAndTheNextStartStepsThroughItsAnswers()
    {
        using (Player player = new Player("edit").WithOwnAssets())
        {
            string[] screens = Player.Screens(player.Run("gui Change Mode;screen;gui Change Mode;screen;gui Change Mode"));
            // The presses show A and then B; the third press, with no screen after it, brings back
            // A, as the next script's first screen shows.
            Assert.Contains("[Play] A\n", screens[0]);
            Assert.Contains("[Play] B\n", screens[1]);

            string output = player.Run("gui >>;gui >>;gui <<;screen;gui SaveLevel;gui Play;wait 2;screen");
            Assert.Contains("[Play] A\n  level: 1\n  board from 0,0:\n    W H O\n    H O W\n", Player.Screens(output)[0]);
            // Mode A keeps its levels in their own Data/text/A folder, apart from the
            // Data/text/levels used in the other tests.
            Assert.Contains("\"words\":[\"WHO\",\"HOW\"]", File.ReadAllText(Path.Combine(player.Data, "Data/text/A/levels/1.txt")));
            Assert.Contains("popups: PlayPopup", Player.LastScreen(output));
        }
    }
}
