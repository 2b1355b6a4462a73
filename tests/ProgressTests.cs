/*
 * Plays whole progress flows through Player runs: filling and paying the cookie jar, clearing a
 * level and then a pack, the pack list after a bundle is cleared, the level list with its rating
 * prompt, and the collection built from edited data. The level list is reached by play, settings,
 * quit. Back from there reaches the pack list.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The jobs of a player's progress, each through the host: the cookie jar, a level clear, the
/// pack list, the level list and the collection.
/// </summary>
public class ProgressTests
{
    /// <summary>Commands that swipe each word, a second apart.</summary>
    internal static string Swipes(params string[] words)
    {
        // For example Swipes("WHO", "HOW") gives "swipe WHO;wait 1;swipe HOW;wait 1", which Run
        // splits into lines.
        return string.Join(";", words.Select(w => "swipe " + w + ";wait 1"));
    }

    [Fact]
    public void ExtraWordsGoIntoTheJarWhosePopupListsThemShowsTheGoalAndPaysIt()
    {
        using (Player player = new Player().Returning(0, 1))
        {
            // RAT, SAT, ARTS and RATS are extra words that leave the jar at 4 of 5, and TSAR fills
            // it. After the claim the level is cleared, the next pack's first level is opened, and
            // ATE is found there.
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;" + Swipes("RAT", "SAT", "ARTS", "RATS")
                + ";tap OnCookiejar;wait 1;screen;tap OnClose;wait 1;swipe TSAR;wait 1;tap OnCookiejar;wait 1;tap OnScroll;wait 1;screen"
                + ";tap OnScroll;wait 1;tap OnClaim;wait 3;screen;tap OnCookiejar;wait 1;screen;tap OnHowTo;wait 1;screen;key escape;key escape;"
                + Swipes("STAR", "ART", "TAR") + ";wait 9;tap OnNextPack;wait 3;tap OnBack;wait 2;tap OnPlay;wait 2;swipe ATE;wait 1;tap OnCookiejar;wait 1;tap OnScroll;wait 1;screen"));
            Assert.Contains("text_rewardCount: \"4/5\"", s[0]);
            // Rows alternate between text1 and text2, and a full jar shows its 10-coin reward.
            Assert.Contains("text1: \"RAT\"\n  text2: \"SAT\"\n  text1: \"ARTS\"\n  text2: \"RATS\"\n  text1: \"TSAR\"\n  textRewardCoin: \"10\"", s[1]);
            Assert.Contains("popups: PlayPopup\n", s[2]);
            Assert.Contains("textCoin: \"10\"", s[2]);
            // Once the 10 coins are paid, the next goal starts empty.
            Assert.Contains("text_rewardCount: \"0/5\"", s[3]);
            Assert.DoesNotContain("RewardCoin", s[3]);
            Assert.Contains("popups: PlayPopup > ExtraWordPopup > HowToExtraWordPopup", s[4]);
            // The next level's list reuses the rows, which keep no word of this one.
            Assert.Contains("text1: \"ATE\"\n  text_rewardCount", s[5]);
        }
    }

    [Fact]
    public void AClearMovesToTheNextLevelThenTheNextPackAndPaysThePackRewardOnce()
    {
        using (Player player = new Player().Returning(0, 0))
        {
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;" + Swipes("WHO", "HOW") + ";wait 7;screen;tap OnNext;wait 3;screen;"
                + Swipes("STAR", "ART", "TAR") + ";wait 9;screen;tap OnNextPack;wait 4;screen"));
            Assert.Contains("buttons: OnNext OnNext", s[0]);
            Assert.Contains("title: \"Sugar - 2\"", s[1]);
            Assert.Contains("textTitle:text_packageclear", s[2]);
            // Clearing the last level of Sugar is also a pack clear, which pays 20 coins once and
            // offers no rating.
            Assert.Contains("packRewardCoin: \"20 Coins\"", s[2]);
            Assert.Contains("nonrateObj", s[2]);
            Assert.Contains("popups: PackagePopup", s[3]);
            Assert.Contains("textCoin: \"20\"", s[3]);

            // The next run opens the first level of pack 1.
            Assert.Contains("title: \"Butter - 1\"", player.Run("tap OnPlay;wait 2;screen"));
        }
    }

    [Fact]
    public void ThePackListColoursTheClearedPackRevealsTheBundleOpensAPackAndGoesBack()
    {
        // Returning(3, 1) is the last level of Cream, the fourth pack, so clearing it ends the
        // first bundle of four.
        using (Player player = new Player().Returning(3, 1))
        {
            // The pack list seen once before, so the cleared pack's widget comes back from the pool.
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;tap OnSetting;wait 1;tap OnQuit;wait 3;tap OnBack;wait 2;tap OnClick Cream;wait 2;tap OnClick Level 2;wait 2;"
                + Swipes("SNAP", "SPAN", "PAN", "NAP") + ";wait 9;tap OnNextPack;wait 3;screen"
                + ";wait 3;tap OnClaim;wait 4;screen;tap OnClick Cream;wait 2;screen;tap OnBack;wait 2;screen;tap OnBack;wait 2;screen"));
            Assert.Contains("popups: PackagePopup > PackageClearPopup", s[0]);
            Assert.Contains("desc: \"You passed Cookie course!\"", s[0]);
            // After the claim, all four packs of the Cookie bundle read solved with a clear badge,
            // and the next bundle has its first pack playable and the rest locked.
            Assert.Contains("sprites: curtain solved solved solved solved bg clearBadge bg_renderer img_collection:cookie play locked locked locked bg", s[1]);
            Assert.Contains("img_collection:cupcake(38%) xmasSantaSock", s[1]);
            Assert.Contains("title: \"Cream\"", s[2]);
            Assert.Contains("img_collection:cookie play locked locked locked bg", s[3]);
            Assert.Contains("popups: MainPopup", s[4]);
        }
    }

    [Fact]
    public void TheLevelListShowsItsLevelsAsksForARatingOnceOpensALevelAndGoesBack()
    {
        using (Player player = new Player().Returning(4, 0))
        {
            // Pack 4 puts a rating popup over the level list. Once it is declined, Level 2 is
            // shown locked, and back then leads to the pack list.
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;tap OnSetting;wait 1;tap OnQuit;wait 3;screen;tap OnClose;tap OnNothanks;screen"
                + ";tap OnClick Level 2;wait 2;tap OnBack;wait 2;screen;tap OnClick Apple;wait 2;screen;tap OnClick Level 1;wait 2;screen"));
            Assert.Contains("popups: LevelPopup > RatePopup", s[0]);
            Assert.Contains("title: \"Apple\"", s[1]);
            Assert.Contains("sprites: curtain play", s[1]);
            Assert.Contains("bg_renderer locked", s[1]);
            Assert.Contains("popups: PackagePopup", s[2]);
            // Reopening Apple brings no rating popup again.
            Assert.Contains("popups: LevelPopup\n", s[3]);
            Assert.Contains("title: \"Apple - 1\"", s[4]);
        }
    }

    [Fact]
    public void TheCollectionLightsClearedBundlesPadsTheRowAndCounts()
    {
        // Its own assets let Root.bytes be rewritten without touching the shared copy;
        // Returning(8, 0) writes lastClearBundle 8 / 4 - 1 = 1, so two bundles are cleared.
        using (Player player = new Player().WithOwnAssets().Returning(8, 0))
        {
            string file = System.IO.Path.Combine(player.Data, "Resources", "Data", "Root.bytes");
            Data.Root root;
            using (System.IO.FileStream stream = System.IO.File.OpenRead(file))
            {
                root = (Data.Root)new DataBuilder().Deserialize(stream, null, typeof(Data.Root));
            }
            root.packBundle.bundlenames = new[] { "Cookie", "Cupcake", "Pie", "Tart" };
            root.packBundle.bundledesc = new[] { "a", "b", "c", "d" };
            root.packBundle.bundlecount = new[] { 4, 4, 2, 2 };
            using (System.IO.FileStream stream = System.IO.File.Create(file))
            {
                new DataBuilder().Serialize(stream, root);
            }

            string screen = Player.LastScreen(player.Run("tap OnCollection;wait 1;screen"));
            // Four named bundles are padded with two Coming soon entries, and the count reads 2 of
            // 4 cleared; the uncleared bundles show at 38% and the padding shows locks.
            Assert.Contains("name: \"Cookie\"\n  name: \"Cupcake\"\n  name: \"Pie\"\n  name: \"Tart\"\n  name: \"Coming soon\"\n  name: \"Coming soon\"\n  text: \"2/04\"", screen);
            Assert.Contains("item:cookie item:cupcake item:pie(38%) item:tart(38%) item:btn_lock item:btn_lock", screen);
        }
    }
}
