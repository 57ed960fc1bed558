/*
 * Tests the treetop, the daily bonus and the trophy menu through GameSession, priming shared
 * singletons such as SaveManager, TrophyManager and AchievementManager before the first Wait.
 * HasCompletedNewFtux and Player.InternetReachability, set before that wait, decide whether the
 * session opens the daily bonus by itself or stays on the treetop. Two tests reopen a session from
 * an earlier one's DataPath to check what was saved. EarnRewards marks achievements completed, and
 * Branches reads which of the treetop's five branch objects are active.
 */
using System;
using System.Linq;
using TrophySystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TreetopTests
{
    [Fact]
    public void J19_TheBranchesShownFollowTheRewardsEarned()
    {
        using (GameSession game = new GameSession())
        {
            SaveManager.Instance.HasCompletedNewFtux = true;
            // The next reward is set a day ahead, so the test expects TREETOP rather than the
            // bonus.
            SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
            EarnRewards(15);
            game.Wait(4f);

            Assert.Equal("TREETOP", game.CurrentViewKey);
            // Fifteen completed achievements leave the first two of the five branches active.
            Assert.Equal(new[] { true, true, false, false, false }, Branches(game));
        }
    }

    [Fact]
    public void J20_AReadyBonusOpensByItselfGivesItsEmbersOnceAndCloses()
    {
        string save;

        using (GameSession game = new GameSession())
        {
            // Read inside the first session so the second one reopens the same save.
            save = game.DataPath;
            // Online is needed here: offline, WithoutInternetTimeTheBonusIsNotOffered shows no
            // internet time and no bonus.
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(5f);
            Assert.Equal("DAILY_BONUS", game.CurrentViewKey);
            Assert.True(SaveManager.Instance.HasReceivedInternetTime);

            game.Tap("m_RewardButton");
            game.Wait(4f);

            Assert.Equal("TREETOP", game.CurrentViewKey);
            // Claiming the bonus from a zero balance gives 10.
            Assert.Equal(10, EmberManager.Instance.CurrentEmbers);
            // The next reward falls 1440 minutes (24 hours) after the claim, in UTC; the lower
            // bound of 1439 leaves a minute for time passing during the test.
            Assert.InRange(SaveManager.Instance.NextDailyRewardTime, DateTime.UtcNow.AddMinutes(1439), DateTime.UtcNow.AddMinutes(1440));
        }

        using (GameSession game = new GameSession(save))
        {
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            game.Wait(5f);
            Assert.Equal("TREETOP", game.CurrentViewKey);
            // No log line names DAILY_BONUS, so a claimed bonus does not reopen for the reloaded
            // save.
            Assert.DoesNotContain(game.Log, line => line.Contains("DAILY_BONUS"));
        }
    }

    [Fact]
    public void J20_OnlyWithAnAdLoadedTheBonusOffersItsAdBoxWhoseAdGivesMoreEmbers()
    {
        using (GameSession game = new GameSession())
        {
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(5f);

            Assert.Equal("DAILY_BONUS", game.CurrentViewKey);
            Assert.Contains("m_TitleText: 10 Embers", game.Screen());
            // The first session has no ads loaded, so only the 10-ember offer shows.
            Assert.DoesNotContain("30 Embers", game.Screen());
        }

        using (GameSession game = new GameSession())
        {
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            AdNetwork.Load("Reward");
            // With both placements loaded, the bonus also offers its ad box at 30 embers.
            AdNetwork.Load("DAILY_BONUS");
            game.Wait(5f);
            Assert.Contains("m_TitleText: 30 Embers", game.Screen());

            game.Tap("AdRewardButton");
            game.Wait(0.2f);
            game.AnswerAgeGate(true);
            game.Wait(4f);

            Assert.Equal("TREETOP", game.CurrentViewKey);
            Assert.Equal(30, EmberManager.Instance.CurrentEmbers);
            // The ad claim sets the same 24-hour wait as the plain claim.
            Assert.InRange(SaveManager.Instance.NextDailyRewardTime, DateTime.UtcNow.AddMinutes(1439), DateTime.UtcNow.AddMinutes(1440));
        }
    }

    [Fact]
    public void J12_TheFirstDailyBonusAndTrophyMenuVisitPlayTheirVoiceovers()
    {
        using (GameSession game = new GameSession())
        {
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(5f);
            game.Tap("m_RewardButton");
            game.Wait(4f);
            game.Tap("m_MainMenuButton");
            game.Wait(3f);
            game.Tap("TrophyButton");
            game.Wait(4f);

            // Each voiceover is logged with the "Log: Voiceover: " prefix; both are checked after
            // one pass through the bonus and the trophy menu.
            Assert.Contains("Log: Voiceover: DAILY_BONUS_1", game.Log);
            Assert.Contains("Log: Voiceover: ACHIEVEMENTS_SCREEN", game.Log);
        }
    }

    [Fact]
    public void J21_CollectingAnEarnedTrophyGivesItsEmbers()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // First throws if no trophy has the FIRST_RIDE id. The flag is set on the returned
            // object itself before the menu opens.
            Trophy firstRide = TrophyManager.Instance.GetEarnedTrophies(false).First(trophy => trophy.Id == "FIRST_RIDE");
            firstRide.IsEarned = true;
            game.Tap("TrophyButton");
            game.Wait(4f);
            Assert.Equal("TROPHY_MENU", game.CurrentViewKey);

            game.Tap("m_CollectButton");
            game.Wait(4f);

            Assert.Equal(25, EmberManager.Instance.CurrentEmbers);
            Assert.True(firstRide.IsCollected);
            // After collecting, 1 of the 14 trophies counts as collected, and FIRST_RIDE has given
            // its 25 embers.
            Assert.Contains("m_TotalTrophyCounter: 1/14", game.Screen());

            game.Tap("m_MainMenuButton");
            game.Wait(3f);
            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J21_TheTrophyMenusEmberButtonOpensTheEmberStore()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            game.Tap("TrophyButton");
            game.Wait(4f);

            game.Tap("m_EmberStoreButton");
            game.Wait(1f);

            Assert.Equal("EMBER_STORE_POPUP", game.CurrentViewKey);
        }
    }

    [Fact]
    public void TheBackButtonDoesNotLeaveTheTreetopUnderTheBonus()
    {
        using (GameSession game = new GameSession())
        {
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(5f);

            Keys.Press(KeyCode.Escape);
            game.Wait(2f);

            Assert.Equal("DAILY_BONUS", game.CurrentViewKey);
            // Escape on the bonus neither closes it nor raises GO_TO_MAIN_MENU.
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_MAIN_MENU"));

            // Closed so that its handlers of the static ad events do not outlive the session.
            game.Flow.TriggerAction("CLOSE");
            game.Wait(1f);
        }
    }

    [Fact]
    public void WithoutInternetTimeTheBonusIsNotOffered()
    {
        using (GameSession game = new GameSession())
        {
            Player.InternetReachability = NetworkReachability.NotReachable;
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(5f);

            Assert.Equal("TREETOP", game.CurrentViewKey);
            // Offline, no internet time is received, and the session stays on the treetop without
            // the bonus.
            Assert.False(SaveManager.Instance.HasReceivedInternetTime);
        }
    }

    [Fact]
    public void OnlyEarnedTrophiesAreCollectableAndListedFirst()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            Trophy[] trophies = TrophyManager.Instance.GetEarnedTrophies(false).ToArray();
            trophies[0].IsEarned = true;
            trophies[0].IsCollected = true;
            // The first trophy is earned and collected, and the last of the 14 is only earned; the
            // 13 banners asserted below leave one of the 14 without a banner.
            trophies[13].IsEarned = true;
            game.Tap("TrophyButton");
            game.Wait(4f);

            // Sorted from highest to lowest on screen, so index 0 is the top banner.
            MenuTrophyBanner[] banners = UnityEngine.Object.FindObjectsOfType<MenuTrophyBanner>().OrderByDescending(banner => banner.transform.position.y).ToArray();
            Assert.Equal(13, banners.Length);
            // Only the top banner has an active collect button, so the earned, uncollected trophy
            // is listed first.
            Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, 12)), banners.Select(banner => banner.GetComponentsInChildren<UIButton>().Any(button => button.name == "m_CollectButton" && button.gameObject.activeInHierarchy)));
            // The top banner carries 150 embers.
            Assert.Equal(150, banners[0].EmberValue);
        }
    }

    [Fact]
    public void WithEveryTrophyCollectedTheFinalTrophyShows()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            foreach (Trophy trophy in TrophyManager.Instance.GetEarnedTrophies(false))
            {
                trophy.IsEarned = true;
                trophy.IsCollected = true;
            }

            game.Tap("TrophyButton");
            game.Wait(4f);

            Assert.Equal("TROPHY_MENU", game.CurrentViewKey);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MenuTrophyBanner>());
            // With every trophy collected, the menu shows no banners and a single
            // TrophyAchievement.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<TrophyAchievement>());
        }
    }

    /// <summary>
    /// Completes the first achievements, count of them.
    /// </summary>
    private static void EarnRewards(int count)
    {
        // Walks the characters in eCharacterId.ALL order, skips achievements already completed and
        // takes up to count; if fewer remain, all of them are completed.
        foreach (Achievement achievement in eCharacterId.ALL.SelectMany(character => AchievementManager.Instance.GetAllAchievementsForCharacter(character)).Where(achievement => !achievement.IsCompleted).Take(count))
        {
            achievement.IsCompleted = true;
        }
    }

    internal static bool[] Branches(GameSession game)
    {
        // The cast throws if the current view is not a TreetopView, and Find returning null for a
        // missing branch name throws on .gameObject.
        Transform treetop = ((TreetopView)game.Flow.CurrentView).TreetopController.transform;
        return Enumerable.Range(0, 5).Select(i => treetop.Find("m_Branches" + i).gameObject.activeSelf).ToArray();
    }
}
