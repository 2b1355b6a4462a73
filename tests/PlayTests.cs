/*
 * Plays levels through Player runs and reads the printed screens: tutorial popups, swiped words
 * and their colours, the saved board, shuffling, paid hints and the butterfly. On the board, found
 * words show as capitals, hinted letters in lower case and unknown tiles as underscores. The fixed
 * seed that Run passes keeps shuffles and screens the same on every run.
 */
using Xunit;

/// <summary>
/// The play jobs, each run from the game's start with typed input: the tutorials, playing a level,
/// shuffle, hint and the butterfly.
/// </summary>
public class PlayTests
{
    [Fact]
    public void TheCookieJarButterflyAndStarPairTutorialsShowTheirStepsWaitAndClose()
    {
        // Without prefs the host opens the first level itself, so the commands begin with a swipe;
        // WHO and HOW clear it, and RATS on the next level is the extra word that opens the
        // tutorial.
        using (Player player = new Player())
        {
            string[] jar = Player.Screens(player.Run("swipe WHO;wait 2;swipe HOW;wait 7;tap OnNext;wait 3;swipe RATS;wait 1;screen;"
                + "tap OnClickOK;wait 1;screen;tap OnClickOK;wait 1;screen"));
            Assert.Contains("popups: PlayPopup > TutorialPopup", jar[0]);
            Assert.Contains("You found an extra word!", jar[0]);
            Assert.Contains("Fill Jack's cookie jar", jar[1]);
            Assert.Contains("popups: PlayPopup\n", jar[2]);
        }
        // Returning(2, 0) without the "2/0" key shows the butterfly tutorial, and the star marks
        // the butterfly's tile.
        using (Player player = new Player().Returning(2, 0))
        {
            string[] fly = Player.Screens(player.Run("tap OnPlay;wait 3;screen;tap OnClickOK;wait 1;screen"));
            Assert.Contains("Catch butterfly", fly[0]);
            Assert.Contains("    . . _ _*_ . .\n", fly[0]);
            Assert.Contains("popups: PlayPopup\n", fly[1]);
        }
        using (Player player = new Player().Returning(3, 0))
        {
            // The SHE prompt gives way to the star cookie page once SHE is swiped.
            string[] star = Player.Screens(player.Run("tap OnPlay;wait 3;screen;swipe SHE;wait 4;screen;tap OnClickOK;wait 1;screen"));
            Assert.Contains("Swipe 'SHE'", star[0]);
            Assert.Contains("Use Star cookies", star[1]);
            Assert.Contains("    . . . s+. . . .\n    . . . _ _ _ _ .\n    S . . _ . . h+.\n    H . . e+. . _ .\n    E", star[1]);
            Assert.Contains("popups: PlayPopup\n", star[2]);
        }
    }

    [Fact]
    public void SwipedWordsGetTheirFeedbackProgressIsKeptAndTheLastAnswerClearsTheLevel()
    {
        using (Player player = new Player().Returning(0, 1))
        {
            string[] first = Player.Screens(player.Run("tap OnPlay;wait 3;swipe STAR;wait 0.45;screen;wait 1;swipe STAR;wait 0.45;screen;"
                + "wait 1;swipe TSRA;wait 0.45;screen;wait 1;swipe RATS;wait 0.45;screen"));
            Assert.Contains("    . _ . _\n    . _ . _\n    S T A R\n", first[0]);
            Assert.Contains("input: STAR (green)", first[0]);
            Assert.Contains("input: STAR (orange)", first[1]);
            // TSRA is no word and shows red.
            Assert.Contains("input: TSRA (red)", first[2]);
            Assert.Contains("input: RATS (blue)", first[3]);

            // The second run restores STAR; ART and TAR are the last answers and clear the level,
            // and the clear popup shows all three words.
            string[] again = Player.Screens(player.Run("tap OnPlay;wait 3;screen;swipe ART;wait 1;swipe TAR;wait 5;screen"));
            Assert.Contains("    . _ . _\n    . _ . _\n    S T A R\n", again[0]);
            Assert.Contains("popups: ClearPopup", again[1]);
            Assert.Contains("    . A . T\n    . R . A\n    S T A R\n", again[1]);
        }
        using (Player player = new Player().Returning(3, 0).Prefs(("3/0", 1)))
        {
            string[] bonus = Player.Screens(player.Run("tap OnPlay;wait 3;swipe SHE;wait 0.45;screen;wait 0.5;screen"));
            Assert.Contains("input: SHE (green)", bonus[0]);
            Assert.Contains("phrase:text_", bonus[1]);
        }
    }

    [Fact]
    public void ShuffleMovesTheLettersAroundTheWheel()
    {
        using (Player player = new Player().Returning(0, 1))
        {
            string[] screens = Player.Screens(player.Run("tap OnPlay;wait 3;screen;tap OnShuffle;wait 1;screen;swipe STAR;wait 0.45;screen"));
            Assert.Contains("wheel: S T A R", screens[0]);
            // With seed 1 the shuffle gives S A R T, and STAR still matches afterwards because a
            // swipe goes by letters, not by wheel order.
            Assert.Contains("wheel: S A R T", screens[1]);
            Assert.Contains("input: STAR (green)", screens[2]);
        }
    }

    [Fact]
    public void AHintRevealsALetterFor50CoinsStaysAfterARestartAndWithoutCoinsOpensTheStore()
    {
        using (Player player = new Player().Returning(0, 1).Prefs(("PriveLio.Wallet.coin", 100)))
        {
            string hinted = Player.LastScreen(player.Run("tap OnPlay;wait 3;tap OnHint;wait 1;screen"));
            // A hint costs 50: 100 becomes 50, and the top tile of the ART column shows a.
            Assert.Contains("textCoin: \"50\"", hinted);
            Assert.Contains("    . a . _\n    . _ . _\n    _ _ _ _\n", hinted);

            string[] again = Player.Screens(player.Run("tap OnPlay;wait 3;screen;tap OnHint;wait 1;tap OnHint;wait 1;screen"));
            Assert.Contains("    . a . _\n    . _ . _\n    _ _ _ _\n", again[0]);
            // The second run keeps the earlier hint, pays the last 50 for t, and with 0 coins the
            // next hint opens the store instead.
            Assert.Contains("popups: PlayPopup > StorePopup", again[1]);
            Assert.Contains("textCoin: \"0\"", again[1]);
            Assert.Contains("    . a . t\n", again[1]);
        }
    }

    [Fact]
    public void TheWordUnderTheButterflyPaysFiveCoinsAndTheButterflyMovesOn()
    {
        using (Player player = new Player().Returning(2, 0).Prefs(("2/0", 1)))
        {
            string[] screens = Player.Screens(player.Run("tap OnPlay;wait 3;screen;swipe CAR;wait 4;screen"));
            Assert.Contains("    . . _*_ _ . .\n", screens[0]);
            Assert.Contains("textCoin: \"5\"", screens[1]);
            Assert.Contains("    . . C A R . .\n", screens[1]);
            // The search starts at CAR's tiles, so the star must sit there or after them once CAR
            // has paid its 5 coins.
            Assert.Contains("*", screens[1].Substring(screens[1].IndexOf("C A R")));
        }
    }
}
