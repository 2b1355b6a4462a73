/*
 * Runs table-driven checks of progress rules, each case with a fresh Returning player. The cases
 * cover cookie jar goals and payouts, replaying an older pack, when the rating offer appears,
 * level and pack lock sprites, and going back after the last bundle. ProgressTests.Swipes types
 * the answers that clear each level.
 */
using Xunit;

/// <summary>
/// The rules that the progress jobs rest on: the jar's goals and payouts, the clear popup's
/// progress and rating offer, the lock states, and the pack list after the last bundle.
/// </summary>
public class ProgressRuleTests
{
    [Fact]
    public void TheJarGoalsRunFiveFiveTenOnAndPayTheirCoinsTheLastOnesRepeating()
    {
        // Each row holds rewards paid, total jar count, counter after the claim and coins paid.
        // With goals 5, 5, 10: 0 paid and 4 found reads 4/5 and pays nothing; 1 paid and 10 found
        // meets the second goal, pays 15 and shows 0/10; 2 paid and 14 found reads 4/10. Later
        // goals are 60, so 659 reads 59/60 and 1200 pays 45.
        foreach ((int paid, int total, string shown, int coins) in new[]
        {
            (0, 4, "4/5", 0), (1, 10, "0/10", 15), (2, 14, "4/10", 0), (21, 659, "59/60", 0), (30, 1200, "0/60", 45)
        })
        {
            using (Player player = new Player().Returning(0, 1))
            {
                // Prefs removes the RECORD_GameData that Returning wrote and stores this one,
                // which adds the jar counters.
                player.Prefs(("RECORD_GameData", new { currentPackIndex = 0, currentLevelIndex = 1, cookieJarRewardCount = paid, totalCookieJarCount = total }));
                string screen = Player.LastScreen(player.Run("tap OnPlay;wait 2;tap OnCookiejar;wait 1;tap OnClaim;wait 3;tap OnCookiejar;wait 1;screen"));
                Assert.Contains("text_rewardCount: \"" + shown + "\"", screen);
                Assert.Contains("textCoin: \"" + coins + "\"", screen);
            }
        }
    }

    [Fact]
    public void ReplayingAnOlderPackPaysNothingAndNeverPullsProgressBack()
    {
        foreach ((string level, string words, string leave, string next) in new[]
        {
            ("Level 2", ProgressTests.Swipes("STAR", "ART", "TAR"), "tap OnNext", "popups: PackagePopup"),
            ("Level 2", ProgressTests.Swipes("STAR", "ART", "TAR"), "key escape", "popups: LevelPopup"),
            ("Level 1", ProgressTests.Swipes("WHO", "HOW"), "tap OnNext", "title: \"Sugar - 2\"")
        })
        {
            using (Player player = new Player().Returning(5, 0))
            {
                // Settings then quit leads to the level list, and back leads to the pack list,
                // where Sugar, pack 0, is replayed while the player is in pack 5.
                string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;tap OnSetting;wait 1;tap OnQuit;wait 3;tap OnBack;wait 2;tap OnClick Sugar;wait 2"
                    + ";tap OnClick " + level + ";wait 2;" + words + ";wait 8;screen;" + leave + ";wait 3;screen"));
                Assert.Contains("levelClearObj/0", s[0]);
                Assert.Contains(next, s[1]);
                // No case pays coins, and the next run still opens Lemon - 1, so progress stayed
                // in pack 5.
                Assert.Contains("textCoin: \"0\"", s[1]);
                Assert.Contains("title: \"Lemon - 1\"", player.Run("tap OnPlay;wait 2;screen"));
            }
        }
    }

    [Fact]
    public void TheRatingIsOfferedOnLastLevelsAfterPackSixUnlessRatedOrDeclinedBeforePackEleven()
    {
        // Pack 6 and a level that is not the last are never offered; the last level of pack 7 is,
        // unless NOTHANKS is set; from pack 11 NOTHANKS no longer stops the offer, but OPEN_RATE
        // does.
        foreach ((int pack, int level, string[] words, string key, bool offered) in new[]
        {
            (6, 1, new[] { "STEP", "PEST", "PET", "SET" }, null, false),
            (8, 0, new[] { "RING", "GRIN", "RIG", "GIN" }, null, false),
            (7, 1, new[] { "LAKE", "LEAK", "ALE", "ELK" }, null, true),
            (7, 1, new[] { "LAKE", "LEAK", "ALE", "ELK" }, "NOTHANKS", false),
            (11, 1, new[] { "STONE", "NOTE", "TONE", "ONE" }, "NOTHANKS", true),
            (11, 1, new[] { "STONE", "NOTE", "TONE", "ONE" }, "OPEN_RATE", false)
        })
        {
            using (Player player = new Player().Returning(pack, level))
            {
                if (key != null) player.Prefs((key, 1));
                string screen = Player.LastScreen(player.Run("tap OnPlay;wait 2;" + ProgressTests.Swipes(words) + ";wait 6;screen"));
                // The spaces keep " rateObj " from matching inside nonrateObj.
                Assert.Contains(offered ? " rateObj " : " nonrateObj ", screen);
            }
        }
    }

    [Fact]
    public void PacksAndLevelsAreSolvedPlayableOrLockedByTheCurrentPackAndLevel()
    {
        using (Player player = new Player().Returning(1, 1))
        {
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;tap OnSetting;wait 1;tap OnQuit;wait 3;screen;tap OnBack;wait 2;tap OnClick Honey;wait 2;screen"));
            Assert.Contains("sprites: curtain solved img_word:XMAS_m", s[0]);
            Assert.Contains("bg_renderer play img_word:XMAS_s", s[0]);
            Assert.Contains("popups: PackagePopup", s[1]);
            // Honey is locked, so tapping it leaves the pack list open, showing Sugar solved,
            // Butter playable and two locked packs.
            Assert.Contains("sprites: curtain solved play locked locked bg", s[1]);
        }
    }

    [Fact]
    public void AfterTheLastBundlesRevealBackReturnsToTheMenu()
    {
        using (Player player = new Player().Returning(11, 1))
        {
            string[] s = Player.Screens(player.Run("tap OnPlay;wait 2;" + ProgressTests.Swipes("STONE", "NOTE", "TONE", "ONE")
                + ";wait 9;tap OnNextPack;wait 6;tap OnClaim;wait 3;screen;tap OnBack;wait 2;screen"));
            Assert.Contains("img_collection:pie\n", s[0]);
            Assert.Contains("popups: MainPopup", s[1]);
        }
    }
}
