/*
 * Plays rides to their end and checks what follows: payoff screens, ember balances, achievements,
 * trophies, ads, the rating prompt and the daily bonus. Most tests start a session with
 * ReturningPlayer and open Lily's ride from the intro with OpenRide. The ride then ends in one of
 * two ways: ReachThePetalGoal feeds petal collisions until PayoffController.IsInPayoff, or
 * LoseTheRun forces the failed-run state. WaitFor polls the flow's current view in simulated time.
 * Assertions read the session log, the host's screen dump and the manager singletons. Save values
 * are written after the session is built, because its constructor restores statics, and before the
 * ride they are meant to shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TrophySystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PayoffTests
{
    [Fact]
    public void J42_ACompletedRunGoesThroughTheRideEndWithItsBonusToTheMainMenu()
    {
        using (GameSession game = ReturningPlayer())
        {
            GameSceneView ride = OpenRide(game);
            // Remembers the log length, so FlowSince sees only the view changes from this ride's
            // end onward.
            int start = game.Log.Count;

            ReachThePetalGoal(ride);
            // The payoff has already begun when ReachThePetalGoal returns, since its loop stops on
            // that flag.
            Assert.True(PayoffController.IsInPayoff);

            WaitFor(game, "RIDE_END");
            game.Wait(5f);
            // Each Screen call builds a fresh dump, so both texts are read from the ride-end
            // screen five seconds in.
            Assert.Contains("Number: 50", game.Screen());
            Assert.Contains("Run Complete!", game.Screen());

            WaitFor(game, "MAIN_MENU");
            game.Wait(3f);
            Assert.False(PayoffController.IsInPayoff);
            // The balance equals the 50 shown at the ride end.
            Assert.Equal(50, EmberManager.Instance.CurrentEmbers);
            Assert.Contains("m_ScoreText: 150", game.Screen());
            // The view changes must match exactly in this order: ride end, treetop, bud bloom
            // opening and closing, then main menu. Any extra or missing change fails.
            Assert.Equal(new[] { "GAME_SCENE --GO_TO_RIDE_END--> RIDE_END", "RIDE_END --GO_TO_TREETOP--> TREETOP", "TREETOP --GO_TO_BUD_BLOOM--> BUD_BLOOM",
                                 "BUD_BLOOM --CLOSE-->", "TREETOP --GO_TO_MAIN_MENU--> MAIN_MENU" }, FlowSince(game, start));
            // No exception or error may be logged along the whole path.
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void J19_ATreetopThatGrowsInTheRunsPayoffPlaysItsEvolutionVoiceover()
    {
        using (GameSession game = ReturningPlayer())
        {
            // Four rewards earned when the treetop shows: the run's achievement is the fifth, its first threshold.
            AchievementManager.Instance.GetAllAchievementsForCharacter(eCharacterId.LILY).Take(4).ToList().ForEach(achievement => achievement.IsCompleted = true);
            WaitFor(game, "TREETOP");
            // Clears the ride values before this session's ride, which is reached through the
            // menus rather than OpenRide.
            FrameUpdateVariables.Clear();
            game.Wait(3f);
            game.Tap("m_MainMenuButton");
            game.Wait(3f);
            game.Tap("m_StartGameButton");
            game.Wait(3f);
            // The main menu, the stable's Play and the wait bring the player into Lily's ride.
            game.Tap("PlayButton");
            WaitFor(game, "GAME_SCENE");
            game.Wait(3f);
            ReachThePetalGoal((GameSceneView)game.Flow.CurrentView);

            WaitFor(game, "MAIN_MENU");
            // The voiceover must appear somewhere in the log by the time the main menu opens.
            Assert.Contains("Log: Voiceover: EVOLUTION_1", game.Log);
        }
    }

    [Fact]
    public void J43_WithoutAnAdTheDoubleEmbersOfferIsSkippedAndTheNormalAmountStays()
    {
        using (GameSession game = ReturningPlayer())
        {
            GameSceneView ride = OpenRide(game);
            CollectEmbers(ride, 20);

            LoseTheRun(ride);
            WaitFor(game, "FAILED_RUN_MENU");

            // The session starts with no ad loaded, so the offer is never shown and no attempt is
            // counted.
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_DOUBLE_EMBERS"));
            Assert.Equal(20, EmberManager.Instance.CurrentEmbers);
            Assert.Equal(0, SaveManager.Instance.DoubleEmbersAttempts);
        }
    }

    [Fact]
    public void J43_WithAnAdLoadedTheOfferAfterAFailedRunDoublesTheRunsEmbersForTheAd()
    {
        using (GameSession game = ReturningPlayer())
        {
            GameSceneView ride = OpenRide(game);
            CollectEmbers(ride, 20);
            // Both the reward placement and the double-embers placement are loaded before the
            // loss, so the offer can open.
            AdNetwork.Load("Reward");
            AdNetwork.Load("DOUBLE_EMBERS");

            LoseTheRun(ride);
            WaitFor(game, "DOUBLE_EMBERS");
            game.Wait(1f);
            game.Tap("m_WatchAdButton");
            game.Wait(0.2f);
            // The age gate is answered rightly, so the ad plays and the embers are doubled.
            game.AnswerAgeGate(true);
            WaitFor(game, "FAILED_RUN_MENU");

            // The 20 embers collected in the ride are doubled to 40.
            Assert.Equal(40, EmberManager.Instance.CurrentEmbers);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    [Fact]
    public void J44_AFailedRunOpensTheFailedRunPopupWhoseButtonsGoWhereTheySay()
    {
        using (GameSession game = ReturningPlayer())
        {
            LoseTheRun(OpenRide(game));
            WaitFor(game, "FAILED_RUN_MENU");
            // The dump lists the open views first, with the popup above the game scene.
            Assert.StartsWith("views: FAILED_RUN_MENU (FailedRunPopupView), GAME_SCENE (GameSceneView)", game.Screen());

            game.Tap("m_RestartButton");
            WaitFor(game, "GAME_SCENE");
            game.Wait(1f);
            Assert.False(PayoffController.IsInPayoff);
            // One restart leaves the retry counter at 1.
            Assert.Equal(1, ((GameSceneView)game.Flow.CurrentView).PlayerContext.RideDefinition.RetryCounter);

            LoseTheRun((GameSceneView)game.Flow.CurrentView);
            WaitFor(game, "FAILED_RUN_MENU");
            game.Tap("m_MainMenuButton");
            WaitFor(game, "MAIN_MENU");
            game.Wait(1f);
            Assert.False(PayoffController.IsInPayoff);
            // One loss chose retry and the other chose the main menu, so both choices must be
            // logged.
            Assert.Contains("Log: Telemetry: RUN.LOST {choice=retry}", game.Log);
            Assert.Contains("Log: Telemetry: RUN.LOST {choice=main_menu}", game.Log);
        }
    }

    [Fact]
    public void J45_CompletingARunCompletesTheNextAchievementAndGivesItsEmbers()
    {
        using (GameSession game = ReturningPlayer())
        {
            List<Achievement> lily = AchievementManager.Instance.GetAllAchievementsForCharacter(eCharacterId.LILY);
            // With the first two achievements done, the ride targets the third, named Lily_03.
            lily[0].IsCompleted = true;
            lily[1].IsCompleted = true;
            GameSceneView ride = OpenRide(game);
            Assert.Equal("Lily_03", ride.PlayerContext.RideDefinition.Achievement.Name);
            CollectEmbers(ride, 10);

            ReachThePetalGoal(ride);

            Assert.True(lily[2].IsCompleted);
            Assert.False(lily[3].IsCompleted);
            // This log line fixes both the amount granted by the completed run and the balance
            // that results.
            Assert.Contains("Log: Embers: 60 given by CompletedRun, balance 60", game.Log);
            Assert.Equal(250, AchievementManager.Instance.GetHighScore(eCharacterId.LILY));
            // A freshly created ride definition shows the next target has moved on to Lily_04.
            Assert.Equal("Lily_04", RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY)).Achievement.Name);
        }
    }

    [Fact]
    public void J46_ATrophyEarnedInARunShowsItsBannerAndWaitsInTheTrophyMenu()
    {
        string save;

        using (GameSession game = ReturningPlayer())
        {
            save = game.DataPath;
            // A player who has finished 99 segments so far.
            GameStatistics.Instance.SegmentsCompleted_Total["START_01"] = 99;
            // Saves the statistics to the save folder, so the second session starts with the 99.
            GameStatistics.Instance.Save();
        }

        using (GameSession game = new GameSession(save))
        {
            GameSceneView ride = OpenRide(game);
            // Eight seconds of riding give the run time to add to the 99 saved segments.
            game.Wait(8f);

            // The banner queued for the trophy: a copy of the ride's banner.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<InGameTrophyBanner>(), shown => shown.name.EndsWith("(Clone)"));
            Assert.Contains("m_Title: Trailblazer", game.Screen());

            LoseTheRun(ride);
            WaitFor(game, "FAILED_RUN_MENU");
            game.Tap("m_MainMenuButton");
            WaitFor(game, "MAIN_MENU");
            game.Wait(1f);
            game.Tap("TrophyButton");
            WaitFor(game, "TROPHY_MENU");
            game.Wait(1f);

            Assert.Equal(new[] { "TRAILBLAZER" }, TrophyManager.Instance.GetEarnedUncollectedTrophies().Select(trophy => trophy.Id));
            // The banner placed highest on screen is taken as the top entry of the menu.
            MenuTrophyBanner top = UnityEngine.Object.FindObjectsOfType<MenuTrophyBanner>().OrderByDescending(shown => shown.transform.position.y).First();
            Assert.Equal(50, top.EmberValue);
            // The collect button must be present and active, so the trophy waits to be collected.
            Assert.Contains(top.GetComponentsInChildren<UIButton>(), button => button.name == "m_CollectButton" && button.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void J44_WithLowEnergyTheFailedRunPopupHidesRetryAndItsMainMenuButtonGoesToTheMainMenu()
    {
        using (GameSession game = ReturningPlayer())
        {
            // With this saved appetite value, the popup is built without a restart button, and
            // Find returns null for it.
            SaveManager.Instance.Save("LILY_Appetite", 0.05f);
            LoseTheRun(OpenRide(game));
            WaitFor(game, "FAILED_RUN_MENU");
            game.Wait(1f);
            Assert.Null(GameObject.Find("m_RestartButton"));

            game.Tap("m_MainMenuButton");
            WaitFor(game, "MAIN_MENU");
            Assert.Contains("Log: Telemetry: RUN.LOST {choice=main_menu}", game.Log);
        }
    }

    [Fact]
    public void AfterTheLastAchievementTheCharactersRidesAreEndless()
    {
        using (GameSession game = ReturningPlayer())
        {
            List<Achievement> lily = AchievementManager.Instance.GetAllAchievementsForCharacter(eCharacterId.LILY);
            // Every achievement but the last is completed, so this ride completes the last one.
            lily.Take(lily.Count - 1).ToList().ForEach(achievement => achievement.IsCompleted = true);

            ReachThePetalGoal(OpenRide(game));
            WaitFor(game, "MAIN_MENU");
            game.Wait(3f);

            Assert.False(PayoffController.IsInPayoff);
            Assert.Contains("Log: Telemetry: ENDLESS_MODE.UNLOCKED {character=LILY}", game.Log);
            Assert.Contains("Log: Audio: JINGLE m_BranchPayoffJingle", game.Log);
            // A newly created ride for Lily is now endless.
            Assert.True(RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY)).IsEndless);
        }
    }

    [Fact]
    public void CompletingTheGamePlaysTheFinalPayoffAndTheTreetopLeadsBackToTheCarousel()
    {
        using (GameSession game = ReturningPlayer())
        {
            List<Achievement> all = eCharacterId.ALL.SelectMany(character => AchievementManager.Instance.GetAllAchievementsForCharacter(character)).ToList();
            // Every achievement of every character except Lily_07 is completed, so this ride's
            // completion finishes the game.
            all.Where(achievement => achievement.Name != "Lily_07").ToList().ForEach(achievement => achievement.IsCompleted = true);

            ReachThePetalGoal(OpenRide(game));
            WaitFor(game, "TREETOP");
            game.Wait(4f);
            Assert.Contains("Log: Audio: JINGLE m_GameCompleteJingle", game.Log);
            // After four seconds the treetop is still open; only the tap leads on to the main
            // menu.
            Assert.Equal("TREETOP", game.CurrentViewKey);

            game.Tap("m_MainMenuButton");
            WaitFor(game, "MAIN_MENU");
            game.Wait(3f);
            Assert.False(PayoffController.IsInPayoff);
        }
    }

    [Fact]
    public void TheFirstRideShowsTheBonusThatTopsItsEmbersUpAndRevealsTheBranches()
    {
        // The player has not completed the first ride, so the session goes straight to the game
        // scene without GO_TO_GAME_SCENE.
        using (GameSession game = new GameSession())
        {
            SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
            WaitFor(game, "GAME_SCENE");
            game.Wait(3f);
            GameSceneView ride = (GameSceneView)game.Flow.CurrentView;
            Assert.True(ride.PlayerContext.RideDefinition.IsFTUX);
            CollectEmbers(ride, 30);

            // Four rewards of other characters: the first ride's is the fifth, the treetop's first threshold.
            AchievementManager.Instance.GetAllAchievementsForCharacter(eCharacterId.CRIMSON).Take(4).ToList().ForEach(achievement => achievement.IsCompleted = true);

            ReachThePetalGoal(ride);
            WaitFor(game, "RIDE_END");
            game.Wait(8f);
            // The bonus shows 70 on top of the 30 collected, which makes the balance of 100
            // checked below.
            Assert.Contains("Number: 70", game.Screen());

            // The branch reveal is marked by this voiceover rather than by a view change. Polling
            // stops at 300 × 0.1 s = 30 s.
            for (int i = 0; i < 300 && !game.Log.Contains("Log: Voiceover: FTUX_02_NEW_BRANCHES"); i++)
            {
                game.Wait(0.1f);
            }

            Assert.Equal("TREETOP", game.CurrentViewKey);
            // Of the five branches, only the first is revealed.
            Assert.Equal(new[] { true, false, false, false, false }, TreetopTests.Branches(game));
            WaitFor(game, "MAIN_MENU");
            Assert.Equal(100, EmberManager.Instance.CurrentEmbers);
            Assert.True(SaveManager.Instance.HasCompletedNewFtux);
        }
    }

    [Fact]
    public void J07_ASuccessfulRunsRatingPromptOpensTheStorePageBehindTheAgeGate()
    {
        using (GameSession game = OpenTheRatingPromptAtAPayoff())
        {
            game.Tap("m_RateButton");
            game.Wait(0.1f);
            // The rate button puts the age gate in front of the store page.
            Assert.Equal("AGE_GATE_POPUP", game.CurrentViewKey);
            game.AnswerAgeGate(true);
            game.Wait(0.2f);

            // The store page was opened exactly once, with the app's id.
            Assert.Equal(new[] { GameConstants.APPSTORE_APP_ID }, StorePage.Opened);
            Assert.True(RateThisAppManager.Instance.IsAppRated);
            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J07_AWrongAgeGateAnswerClosesTheRatingPrompt()
    {
        using (GameSession game = OpenTheRatingPromptAtAPayoff())
        {
            game.Tap("m_RateButton");
            game.Wait(0.1f);
            game.AnswerAgeGate(false);
            game.Wait(0.2f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            // A wrong answer closes the prompt without rating.
            Assert.Contains("Log: Flow: RATE_THIS_APP --CLOSE-->", game.Log);
            Assert.Empty(StorePage.Opened);
            Assert.False(RateThisAppManager.Instance.IsAppRated);
        }
    }

    [Fact]
    public void J08_FromTheFailedRunPopupTheMainMenuAsksForTheHomeButtonInterstitial()
    {
        using (GameSession game = ReturningPlayer())
        {
            // Clears the recorded requests, so only this ride's ad requests are compared.
            AdNetwork.Reset();
            LoseTheRun(OpenRide(game));
            WaitFor(game, "FAILED_RUN_MENU");

            game.Tap("m_MainMenuButton");
            WaitFor(game, "MAIN_MENU");
            game.Wait(1f);

            // Only SHOW requests are compared, in order: the fail interstitial, then the
            // home-button one.
            Assert.Equal(new[] { "SHOW Fail", "SHOW HomeButton" }, AdNetwork.Requests.Where(request => request.StartsWith("SHOW")));
        }
    }

    [Fact]
    public void ADailyBonusReadyAfterARunOpensOnceBeforeTheCarousel()
    {
        using (GameSession game = new GameSession())
        {
            // The internet is reachable and NextDailyRewardTime is left unset, so the bonus is
            // ready when the ride ends.
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SaveManager.Instance.HasCompletedNewFtux = true;
            ReachThePetalGoal(OpenRide(game));
            WaitFor(game, "DAILY_BONUS");
            game.Wait(1f);

            game.Tap("m_RewardButton");
            WaitFor(game, "MAIN_MENU");
            game.Wait(3f);

            Assert.False(PayoffController.IsInPayoff);
            // Single demands exactly one transition to the daily bonus.
            Assert.Single(game.Log, line => line.Contains("--GO_TO_DAILY_BONUS-->"));
            Assert.Equal(60, EmberManager.Instance.CurrentEmbers);
        }
    }

    /// <summary>
    /// A new session of a player who has had the first ride and whose daily bonus is not ready.
    /// </summary>
    private static GameSession ReturningPlayer()
    {
        GameSession game = new GameSession();
        SaveManager.Instance.HasCompletedNewFtux = true;
        SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
        return game;
    }

    /// <summary>
    /// A returning player at the third rating chance completes a run: the main menu's marketing
    /// opens the rating prompt at the payoff's end.
    /// </summary>
    private static GameSession OpenTheRatingPromptAtAPayoff()
    {
        GameSession game = ReturningPlayer();
        // StorePage.Reset empties Opened, so later checks see only this test's openings. The saved
        // count of 2 puts the player at the third chance.
        Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StorePage.Reset();
        SaveManager.Instance.Save("RateThisAppChances", 2);

        ReachThePetalGoal(OpenRide(game));
        WaitFor(game, "RATE_THIS_APP");
        Assert.Contains("Log: Flow: MAIN_MENU --GO_TO_RATE_THIS_APP--> RATE_THIS_APP", game.Log);
        // The prompt opens only after the payoff has ended.
        Assert.False(PayoffController.IsInPayoff);
        game.Wait(1f);
        return game;
    }

    /// <summary>
    /// The player leaves the intro for the ride the game scene picks (Lily's), which runs past its
    /// intro.
    /// </summary>
    private static GameSceneView OpenRide(GameSession game)
    {
        // A new process starts without the ride values a previous session's ride left behind.
        FrameUpdateVariables.Clear();
        WaitFor(game, "INTRO");
        // Fires the flow action directly, as if the player had left the intro.
        game.Flow.TriggerAction("GO_TO_GAME_SCENE");
        WaitFor(game, "GAME_SCENE");
        game.Wait(3f);
        return (GameSceneView)game.Flow.CurrentView;
    }

    /// <summary>
    /// The rider touches petals until the petal counter reaches the goal and ends the run.
    /// </summary>
    private static void ReachThePetalGoal(GameSceneView ride)
    {
        // One petal is instantiated and reused for every collision.
        Petal petal = UnityEngine.Object.Instantiate(Resources.Load<Petal>("Prefabs/Scenes/GameScene/PathItems/Petal"));

        // The loop is capped at 1000 collisions, so a run that never starts its payoff ends the
        // loop instead of spinning forever.
        for (int i = 0; i < 1000 && !PayoffController.IsInPayoff; i++)
        {
            ride.PlayerContext.OnPathItemCollision(petal);
        }
    }

    private static void CollectEmbers(GameSceneView ride, int count)
    {
        // One ember is instantiated and reused for each collision. Each collision is counted, as
        // the tests' balances show.
        Ember ember = UnityEngine.Object.Instantiate(Resources.Load<Ember>("Prefabs/Scenes/GameScene/PathItems/Ember"));

        for (int i = 0; i < count; i++)
        {
            ride.PlayerContext.OnPathItemCollision(ember);
        }
    }

    /// <summary>
    /// The last heart is lost and the continue declined: what the continue popup tells the rider
    /// when its time runs out.
    /// </summary>
    private static void LoseTheRun(GameSceneView ride)
    {
        // Jumps straight to the failed-run state with no continue offer.
        ride.PlayerContext.SetCurrentState(ePlayerStateId.FAILEDRUN_STATE);
    }

    private static void WaitFor(GameSession game, string viewKey)
    {
        // Polls up to 600 × 0.1 s, which is 60 s of simulated time, before asserting.
        for (int i = 0; i < 600 && game.CurrentViewKey != viewKey; i++)
        {
            game.Wait(0.1f);
        }

        Assert.Equal(viewKey, game.CurrentViewKey);
    }

    /// <summary>
    /// The view changes logged since the given log line.
    /// </summary>
    private static string[] FlowSince(GameSession game, int start)
    {
        // Strips the "Log: Flow: " prefix, so a line such as "Log: Flow: BUD_BLOOM --CLOSE-->"
        // becomes "BUD_BLOOM --CLOSE-->".
        return game.Log.Skip(start).Where(line => line.StartsWith("Log: Flow: ")).Select(line => line.Substring("Log: Flow: ".Length)).ToArray();
    }
}
