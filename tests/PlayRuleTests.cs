/*
 * Checks play rules across repeated Player runs: how a swiped word is classed, which saved board a
 * level restores, and which tiles hints reveal and charge for. Input colours are read 0.45 seconds
 * after a swipe. The Board helper cuts out the grid so that boards from different runs can be
 * compared.
 */
using Xunit;

/// <summary>
/// The rules the play jobs rest on: the order of the word checks, what a level keeps between runs,
/// and the order of the hints.
/// </summary>
public class PlayRuleTests
{
    /// <summary>
    /// Returns the text from "board:" up to "wheel:"; both labels must be present with board first,
    /// or Substring throws.
    /// </summary>
    static string Board(string screen)
    {
        int start = screen.IndexOf("board:");
        return screen.Substring(start, screen.IndexOf("wheel:") - start);
    }

    [Fact]
    public void RepeatsComeBeforeAnswersAndAnswersBeforeExtraWordsAlsoAfterARestart()
    {
        using (Player player = new Player().Returning(3, 0).Prefs(("3/0", 1)))
        {
            // Green is an answer, blue an extra word and orange one already found, so a repeat
            // turns orange whichever kind it was.
            string[] first = Player.Screens(player.Run("tap OnPlay;wait 3;swipe SHE;wait 0.45;screen;wait 1;swipe HOSE;wait 0.45;screen;"
                + "wait 1;swipe HOSE;wait 0.45;screen;wait 1;swipe SHE;wait 0.45;screen"));
            Assert.Contains("input: SHE (green)", first[0]);
            Assert.Contains("input: HOSE (blue)", first[1]);
            Assert.Contains("input: HOSE (orange)", first[2]);
            Assert.Contains("input: SHE (orange)", first[3]);

            // A new run keeps both found words, so both come back orange.
            string[] again = Player.Screens(player.Run("tap OnPlay;wait 3;swipe SHE;wait 0.45;screen;wait 1;swipe HOSE;wait 0.45;screen"));
            Assert.Contains("input: SHE (orange)", again[0]);
            Assert.Contains("input: HOSE (orange)", again[1]);
        }
    }

    [Fact]
    public void OnlyTheCurrentLevelRestoresItsTilesAndButterflyAndAClearStartsTheNextBlank()
    {
        using (Player player = new Player().Returning(2, 0).Prefs(("2/0", 1)))
        {
            string saved = Board(Player.LastScreen(player.Run("tap OnPlay;wait 3;swipe CAR;wait 4;screen")));
            Assert.Contains("*", saved);

            string[] screens = Player.Screens(player.Run("tap OnPlay;wait 3;screen;swipe EAR;wait 4;swipe ARC;wait 4;swipe RACE;wait 7;"
                + "tap OnNext;wait 3;screen;swipe RED;wait 2;tap OnSetting;wait 1;tap OnQuit;wait 3;tap OnClick 0;wait 3;screen"));
            Assert.Equal(saved, Board(screens[0]));
            Assert.Contains("Honey - 2", screens[1]);
            // Substring(6) skips the "board:" label; no capital letter left means the next level
            // starts with nothing found.
            Assert.DoesNotMatch("[A-Z]", Board(screens[1]).Substring(6));
            Assert.Contains("Honey - 1", screens[2]);
            // Level 1 reopened from the list shows neither found letters nor the butterfly.
            Assert.DoesNotMatch("[A-Z*]", Board(screens[2]).Substring(6));
        }
    }

    [Fact]
    public void HintsGoShortWordsFirstSharedStartsAndTheBonusLastLetterByLetterSkipFoundTilesAndAreFreeWhenNoneIsLeft()
    {
        using (Player player = new Player().Returning(3, 0).Prefs(("3/0", 1), ("PriveLio.Wallet.coin", 100)))
        {
            string screen = Player.LastScreen(player.Run("tap OnPlay;wait 3;tap OnHint;tap OnHint;wait 1;screen"));
            Assert.Contains("    . . . s+. . . .\n    . . . _ _ _ t .\n    _ . . _ . . _+.\n    _ . . _+. . _ .\n    _", screen);
        }
        using (Player player = new Player().Returning(0, 1).Prefs(("PriveLio.Wallet.coin", 250)))
        {
            string screen = Player.LastScreen(player.Run("tap OnPlay;wait 3;swipe STAR;wait 2;tap OnHint;tap OnHint;tap OnHint;tap OnHint;tap OnHint;wait 1;screen"));
            Assert.Contains("textCoin: \"50\"", screen);
            // With STAR found, ART and TAR remain: four hints reveal a, r, t and a for 200 of the
            // 250 coins, and the fifth finds nothing and costs nothing, leaving 50.
            Assert.Contains("    . a . t\n    . r . a\n    S T A R\n", screen);
        }
    }
}
