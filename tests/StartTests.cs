/*
 * Checks that one Player keeps progress between runs: a scripted first run shows level one with
 * its tutorial, then a clear popup, and a later run on that player opens the main popup.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TheFirstRunPlaysLevelOneWithItsTutorialAndTheNextRunOpensTheMenu()
    {
        using (Player player = new Player())
        {
            string[] first = Player.Screens(player.Run("screen;swipe WHO;wait 2;swipe HOW;wait 7;screen"));
            Assert.Contains("popups: PlayPopup > TutorialPopup", first[0]);
            Assert.Contains("Swipe 'WHO'", first[0]);
            Assert.Contains("wheel: W H O", first[0]);
            Assert.Contains("popups: ClearPopup", first[1]);
            Assert.Contains("    . . H\n    W H O\n    . . W", first[1]);

            // This passes only because the same player is reused after the scripted run above.
            Assert.Contains("popups: MainPopup", player.Run("screen"));
        }
    }
}
