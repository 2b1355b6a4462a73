/*
 * Drives the main menu through Player runs and checks what each run prints: the popups it opens,
 * the daily reward's days and payouts, the update notice, the coin overlay and quitting. Prefs
 * calls between runs reset only the keys they name. Values the host saved earlier, such as
 * REWARD_COUNT or the coin total, therefore carry into the next run.
 */
using Xunit;

/// <summary>
/// The main menu and what opens over it: the daily reward, the update notice, the quit popup, and
/// the coin overlay above them.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// A fixed past REWARD_TODAY, written over the one Returning sets, makes the daily reward due
    /// again on the next launch.
    /// </summary>
    const string OldDay = "2000-01-01";

    [Fact]
    public void TheMainMenuOpensTheCollectionSendsFeedbackAsksToQuitAndPlaysTheCurrentLevel()
    {
        using (Player player = new Player().Returning(1, 1))
        {
            string output = player.Run("tap OnCollection;wait 1;screen;key escape;tap OnContact;key escape;screen;tap OnStay;tap OnPlay;wait 2;screen");
            string[] screens = Player.Screens(output);
            Assert.Contains("popups: MainPopup > CollectionPopup", screens[0]);
            Assert.Contains("[Share] feedback mail", output);
            Assert.Contains("popups: MainPopup > QuitPopup", screens[1]);
            Assert.Contains("popups: PlayPopup", screens[2]);
            // Returning(1, 1) puts the player on level index 1, which the title shows as 2.
            Assert.Contains("title: \"Butter - 2\"", screens[2]);
        }
    }

    [Fact]
    public void TheDailyRewardShowsTheDayAndPaysItsCoinsByBackKeyCloseOrClaim()
    {
        using (Player player = new Player().Returning(1, 0).Prefs(("REWARD_TODAY", OldDay), ("REWARD_COUNT", 2)))
        {
            string first = player.Run("screen;key escape;wait 3;screen");
            // With REWARD_COUNT 2 the third day is today: the two earlier days are checked and
            // their coin icons are shown at 50%.
            Assert.Contains("todays/2 checks/0 checks/1 icon_coins/0(50%) icon_coins/1(50%) icon_coins/2 ", Player.Screens(first)[0]);
            Assert.Contains("textCoin: \"30\"", Player.LastScreen(first));

            // Only REWARD_TODAY is reset, so the count the host advanced carries on: 30 plus the
            // next day's 40 gives 70, and OnClaim below adds 50 for 120.
            Assert.Contains("textCoin: \"70\"", player.Prefs(("REWARD_TODAY", OldDay)).Run("tap OnClose;wait 3;screen"));
            string third = player.Prefs(("REWARD_TODAY", OldDay)).Run("tap OnClaim;wait 3;screen");
            Assert.Contains("popups: MainPopup\n", third);
            Assert.Contains("textCoin: \"120\"", third);
        }
    }

    [Fact]
    public void TheUpdateNoticeShowsOnceWhenTheNumberRisesNeverOnTheFirstRunAndTheDailyRewardFollows()
    {
        using (Player player = new Player())
        {
            // An empty run is the first launch; the second run then shows the daily reward and no
            // update notice.
            player.Run("");
            Assert.Contains("popups: MainPopup > DailyRewardPopup\n", player.Run("screen"));
        }
        // UPDATE_KEY 0 replaces the 1 that Returning writes, which makes the update notice due
        // before the reward.
        using (Player player = new Player().Returning(1, 0).Prefs(("UPDATE_KEY", 0), ("REWARD_TODAY", OldDay)))
        {
            string[] screens = Player.Screens(player.Run("screen;tap OnOK;screen"));
            Assert.Contains("popups: MainPopup > UpdatePopup\n", screens[0]);
            Assert.Contains("popups: MainPopup > DailyRewardPopup\n", screens[1]);
            Assert.Contains("popups: MainPopup > DailyRewardPopup\n", player.Run("screen"));
        }
    }

    [Fact]
    public void TheCoinOverlayShowsFliesCoinsOpensSettingsAndStoreAndDropsTheBadgeOnceThemesAreSeen()
    {
        using (Player player = new Player().Returning(1, 0).Prefs(("REWARD_TODAY", OldDay), ("REWARD_COUNT", 0), ("PriveLio.Wallet.coin", 1234)))
        {
            string[] screens = Player.Screens(player.Run(
                "screen;tap OnClaim;wait 1;screen;wait 2;screen;tap OnStore;screen;key escape;tap OnSetting;tap OnTheme;key escape;key escape;screen"));
            Assert.Contains("textCoin: \"1,234\"\n  sprites: curtain newBadge", screens[0]);
            // One second after the claim the coins are still flying; two seconds later the counter
            // has reached 1,234 plus the 20 for day one.
            Assert.Contains("coin:coin coin:coin coin:coin coin:coin coin:coin", screens[1]);
            Assert.Contains("textCoin: \"1,254\"", screens[2]);
            Assert.Contains("popups: MainPopup > StorePopup", screens[3]);
            Assert.Contains("popups: MainPopup\n", screens[4]);
            Assert.DoesNotContain("newBadge", screens[4]);
        }
    }

    [Fact]
    public void TheQuitPopupNamesTheCurrentBundleStaysAndQuits()
    {
        using (Player player = new Player().Returning(4, 0))
        {
            string output = player.Run("key escape;screen;tap OnStay;screen;key escape;tap OnQuit;screen");
            string[] screens = Player.Screens(output);
            Assert.Contains("title: \"Cupcake Patissier!\"", screens[0]);
            Assert.Contains("popups: MainPopup\n", screens[1]);
            Assert.Contains("[Application] Quit", output);
            // Nothing after OnQuit is printed as a screen, because the host has quit before the
            // final screen command.
            Assert.Empty(Player.Screens(output.Split("> tap OnQuit")[1]));
        }
    }

    [Fact]
    public void TheDailyRewardPaysTwentyOnTheFirstDaySeventyOnTheSeventhThenOnceADayAndNoMore()
    {
        using (Player player = new Player().Returning(0, 1).Prefs(("REWARD_TODAY", OldDay), ("REWARD_COUNT", 0)))
        {
            Assert.Contains("textCoin: \"20\"", player.Run("tap OnClaim;wait 3;screen"));
            Assert.Contains("popups: MainPopup\n", player.Run("screen"));
            Assert.Contains("textCoin: \"90\"", player.Prefs(("REWARD_TODAY", OldDay), ("REWARD_COUNT", 6)).Run("tap OnClaim;wait 3;screen"));
            Assert.Contains("popups: MainPopup\n", player.Prefs(("REWARD_TODAY", OldDay)).Run("screen"));
        }
    }
}
