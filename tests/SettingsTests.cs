/*
 * Drives the settings popup and what opens from it, through Player runs: the theme list, the
 * store, the rate popup and the how-to pages. It reads printed log lines as well as screens. The
 * class joins an xUnit collection, whose tests never run in parallel with each other, because one
 * test runs the host inside this process, swaps the console and sets a static payment flag.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>
/// Settings, theme, store, rate popup and how-to-play, each played from the game's start.
/// </summary>
[Collection("Engine in this process")]
public class SettingsTests
{
    /// <summary>
    /// Quitting from a level's settings leads to the current pack's level list.
    /// </summary>
    const string QuitToLevelList = "tap OnPlay;wait 2;tap OnSetting;tap OnQuit;wait 3;";

    [Fact]
    public void SettingsTogglesPersistAndItsButtonsGoHomeQuitShareAndRate()
    {
        using (Player player = new Player().Returning(1, 0))
        {
            // Sound, music and notifications are switched off, rate and ask-friends print their
            // store and share lines, and OnHome returns to the menu.
            string output = player.Run("tap OnSetting;tap OnSound;tap OnBGM;tap OnNoti;tap OnRate;tap OnAskFriends;tap OnClose;"
                + QuitToLevelList + "screen;tap OnSetting;tap OnHome;wait 3;screen");
            string[] screens = Player.Screens(output);
            Assert.Contains("[Analytics] NOTI_OFF Butter", output);
            Assert.Contains("[Store] store page opened", output);
            Assert.Contains("[Share] Check my word cookies! #WordcookiesCross (225x400)", output);
            Assert.Contains("popups: LevelPopup\n", screens[0]);
            Assert.Contains("title: \"Butter\"", screens[0]);
            // With music off, no music line is printed.
            Assert.DoesNotContain("music:", screens[0]);
            Assert.Contains("popups: MainPopup\n", screens[1]);

            // A new run shows the three toggles still off.
            string next = Player.LastScreen(player.Run("tap OnSetting;screen"));
            Assert.Contains("OnSound(0)[off] OnBGM(0)[off] OnNoti(0)[off]", next);
            Assert.DoesNotContain("music:", next);
        }
    }

    [Fact]
    public void AThemeReskinsTheWheelAndTilesIsKeptAndTheBadgeGoesOnceSeen()
    {
        using (Player player = new Player().Returning(1, 0))
        {
            // MEAT is found before the theme changes, which shows that the board survives the
            // reskin; opening the theme list clears the badge in settings and on the menu.
            string[] screens = Player.Screens(player.Run("screen;tap OnPlay;wait 2;swipe MEAT;wait 1;tap OnSetting;screen;"
                + "tap OnTheme;tap ChangeTheme NORMAL;tap OnClose;screen;tap OnClose;screen"));
            Assert.Contains("sprites: curtain newBadge", screens[0]);
            Assert.Contains("themeNewBadge/0", screens[1]);
            Assert.Contains("letter skin: XMAS", screens[1]);
            Assert.DoesNotContain("themeNewBadge", screens[2]);
            Assert.Contains("    M E A T\n", screens[3]);
            Assert.Contains("letter skin: NORMAL", screens[3]);

            // The missing badge and the NORMAL skin both persist into the next run.
            string[] next = Player.Screens(player.Run("screen;tap OnPlay;wait 2;screen"));
            Assert.DoesNotContain("newBadge", next[0]);
            Assert.Contains("letter skin: NORMAL", next[1]);
        }
    }

    [Fact]
    public void BuyingACoinPackAsksTheStoreServiceWhichAnswersUnpaidAndUnlocks()
    {
        using (Player player = new Player().Returning(1, 0).Prefs(("PriveLio.Wallet.coin", 120)))
        {
            string output = player.Run("tap OnStore;screen;tap OnBuy coin_200;wait 3;tap OnClose;screen");
            string[] screens = Player.Screens(output);
            Assert.Contains("buttons: OnClose OnRestore OnBuy(coin_200) OnBuy(coin_500) OnBuy(coin_1200) OnBuy(coin_3000)", screens[0]);
            // The host's store service reports the purchase as failed, input stays unlocked and
            // the 120 coins are unchanged.
            Assert.Contains("Assertion failed: StoreService.ProcessBuyItem fail coin_200", output);
            Assert.DoesNotContain("input is locked", output);
            Assert.Contains("popups: MainPopup\n", screens[1]);
            Assert.Contains("textCoin: \"120\"", screens[1]);
        }
    }

    /// <summary>The paid answer, which only a test's own call may set: the host runs in this process.</summary>
    [Fact]
    public void APaidCoinPackFliesItsCoinsToTheCounter()
    {
        using (Player player = new Player().Returning(1, 0).Prefs(("PriveLio.Wallet.coin", 120)))
        {
            // The console streams are saved so that the finally block can restore them, along with
            // PaymentSucceeds, even if the host throws, which keeps later tests on the unpaid
            // default.
            TextReader input = Console.In;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            PriveLio.Store.StoreService.PaymentSucceeds = true;
            try
            {
                // The commands are separated by newlines here, because Run and its semicolon
                // replacement are not used, and no seed argument is passed.
                Console.SetIn(new StringReader("tap OnStore\ntap OnBuy coin_500\nwait 3\nscreen\n"));
                Console.SetOut(output);
                Assembly.Load("Host").EntryPoint.Invoke(null, new object[] { new[] { "game", "--prefs", player.PrefsFolder, "--data", Paths.Assets } });
            }
            finally
            {
                PriveLio.Store.StoreService.PaymentSucceeds = false;
                Console.SetIn(input);
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception", output.ToString());
            Assert.DoesNotContain("Assertion failed", output.ToString());
            // Buying coin_500 adds 500 to the 120 coins, giving 620.
            Assert.Contains("textCoin: \"620\"", Player.LastScreen(output.ToString()));
        }
    }

    [Fact]
    public void TheRatePopupAsksFeedbackUnderFourStarsElseOpensTheStoreAndThanksWith100CoinsOnce()
    {
        using (Player player = new Player().Returning(7, 0).Prefs(("PriveLio.Wallet.coin", 120)))
        {
            // Three stars count as negative and offer feedback; four stars open the store page and
            // offer a claim.
            string output = player.Run(QuitToLevelList + "tap OnStars 3;tap OnRate;screen;tap OnNothanks;tap OnBack;wait 3;tap OnClick Apple;wait 3;"
                + "tap OnStars 4;tap OnRate;screen;tap OnClaim;tap OnClaim;wait 3;screen");
            string[] screens = Player.Screens(output);
            Assert.Contains("[Analytics] PUMPKIN_RATE_NEGATIVE 1", output);
            Assert.Contains("buttons: OnNothanks OnSendFeedback OnClose", screens[0]);
            Assert.Contains("[Store] store page opened\n[Analytics] APPLE_RATE_POSITIVE 1", output);
            Assert.Contains("buttons: OnClaim OnClose", screens[1]);
            Assert.Contains("popups: LevelPopup\n", screens[2]);
            // Claiming twice pays 100 only once: 120 becomes 220.
            Assert.Contains("textCoin: \"220\"", screens[2]);
        }
    }

    [Fact]
    public void HowToPlayPagesItsFourAndTwoPagesWithArrowsDimmedAtTheEnds()
    {
        using (Player player = new Player().Returning(1, 0))
        {
            string[] screens = Player.Screens(player.Run("tap OnSetting;tap OnHowToPlay;tap OnHowToPlay;screen;tap OnRight;wait 1;screen;"
                + "tap OnRight;wait 1;tap OnRight;wait 1;tap OnRight;wait 1;screen;tap OnClose;tap OnExtraWord;screen;tap OnRight;wait 1;screen"));
            // On the first page the left arrow is shown at 50% and OnLeft is missing; on the last
            // page the right arrow is shown at 50% and OnRight is missing. The extra-word how-to
            // has two pages.
            string[] expected = { "page0 right left(50%)\n  buttons: OnClose OnRight", "page1 right left\n  buttons: OnClose OnRight OnLeft",
                "page3 right(50%) left\n  buttons: OnClose OnLeft", "page0 right left(50%)\n  buttons: OnClose OnRight", "page1 right(50%) left\n  buttons: OnClose OnLeft" };
            // TrimEnd and EndsWith require the sprites line to be the last line of each screen.
            for (int i = 0; i < expected.Length; i++) Assert.EndsWith("sprites: curtain " + expected[i], screens[i].TrimEnd());
            Assert.Contains("[HowToExtraWordPopup]", screens[3]);
        }
    }
}
