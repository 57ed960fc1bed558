/*
 * Runs the app's shell in a GameSession and checks the screens, dialogs, saved progress, ad
 * requests, logs and sounds seen outside a ride. Each test starts a fresh session, or one of
 * GameSession's returning-player starts at the main menu or the treetop, then advances time with
 * game.Wait and taps named buttons. It then reads the current view key, the screen dump, the
 * session log, AdNetwork.Requests or AudioManager's PlayLog. J10_ProgressSurvivesARestart is the
 * one test that chains two sessions, handing the first session's DataPath to the second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelraTia.JsonUtilities;
using TelraTia.Voiceovers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ShellTests
{
    [Fact]
    public void J03_LoadingScreenCoversTheChangeOfScreen()
    {
        using (GameSession game = new GameSession())
        {
            game.Wait(1.2f);
            View intro = game.Flow.CurrentView;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // FADE_TO_WHITE picks the loading screen for this change of view; the timings below
            // count from the START action.
            parameters.Add(JalriZaLoadingScreen.LOADING_SCREEN_TYPE_KEY, "FADE_TO_WHITE");

            game.Flow.TriggerAction("START", parameters);
            game.Wait(0.5f);
            // At 0.5 s the old view is still current and the flow is busy; at 1.2 s the Benchmark
            // view is in while the flow is still busy; at 2.4 s the flow has reached SPLASH.
            Assert.Same(intro, game.Flow.CurrentView);
            Assert.True(game.Flow.IsBusy);

            game.Wait(0.7f);
            Assert.IsType<Benchmark>(game.Flow.CurrentView);
            Assert.True(game.Flow.IsBusy);

            game.Wait(1.2f);
            Assert.Equal("SPLASH", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J04_MessageBoxShowsItsTextAndClosesOnConfirm()
    {
        using (GameSession game = new GameSession())
        {
            game.Wait(1.2f);
            View beneath = game.Flow.CurrentView;
            List<string> calls = new List<string>();

            GenericFunctions.ShowMessageBox("Free some space", null, null, "Storage", () => calls.Add("confirm"), () => calls.Add("close"));
            game.Wait(0.1f);
            Assert.Equal("DIALOG_PROMPT", game.CurrentViewKey);
            Assert.Contains("m_MessageText: Free some space", game.Screen());
            Assert.Contains("m_ConfirmButtonText: OK", game.Screen());
            // While the dialog is up, the view beneath loses focus but stays, and it is current
            // again once the dialog is confirmed.
            Assert.Equal(View.eStateId.FOCUS_LOST, beneath.State);

            game.Tap("m_ConfirmButton");
            game.Wait(0.1f);

            Assert.Same(beneath, game.Flow.CurrentView);
            // Confirm runs both callbacks; sorting them makes the check ignore their order.
            Assert.Equal(new[] { "close", "confirm" }, calls.OrderBy(call => call));
        }
    }

    [Fact]
    public void J04_OfflineAPurchaseShowsTheNoInternetDialogAndAsksTheStoreNothing()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // With the network unreachable, a purchase passes the age gate and ends on the No
            // Internet dialog, and no Store log line appears.
            Player.InternetReachability = NetworkReachability.NotReachable;
            game.Tap("m_EmberStoreButton");
            game.Wait(0.5f);
            game.Tap("MediumBuyButton");
            game.Wait(0.2f);
            game.AnswerAgeGate(true);
            game.Wait(0.2f);

            Assert.Equal("DIALOG_PROMPT", game.CurrentViewKey);
            Assert.Contains("m_TitleText: No Internet", game.Screen());
            Assert.Contains("m_MessageText: The store cannot be reached without an internet connection.", game.Screen());
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Log: Store:"));
        }
    }

    [Fact]
    public void J05_WrongAnswerKeepsTheSettingsShut()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // The settings button is a cloned prefab found by its clone name, and it opens the age
            // gate first.
            game.Tap("CustomInfoMenuButton(Clone)");
            game.Wait(0.1f);
            Assert.Equal("AGE_GATE", game.CurrentViewKey);

            game.AnswerAgeGate(false);
            game.Wait(0.2f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            // A wrong answer leaves through the CLOSE action, and no GO_TO_SETTINGS appears
            // anywhere in the log.
            Assert.Equal("CLOSE", game.Flow.LastUsedActionKey);
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_SETTINGS"));
        }
    }

    [Fact]
    public void J06_ResetInTheSettingsWipesProgressAndStartsTheFirstRide()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // Three kinds of progress are set first so the reset can be seen clearing each one.
            SaveManager.Instance.HasViewedStable = true;
            AchievementManager.Instance.GetAchievements("Rose")["Rose_01"].IsCompleted = true;
            game.Tap("CustomInfoMenuButton(Clone)");
            game.Wait(0.1f);
            game.AnswerAgeGate(true);
            game.Wait(0.2f);
            Assert.Equal("SETTINGS", game.CurrentViewKey);

            game.Tap("m_ResetButton");
            game.Wait(0.1f);
            Assert.Contains("m_MessageText: Your progress has been reset.", game.Screen());
            Assert.False(SaveManager.Instance.HasCompletedNewFtux);
            Assert.False(SaveManager.Instance.HasViewedStable);
            Assert.False(AchievementManager.Instance.GetAchievements("Rose")["Rose_01"].IsCompleted);

            game.Tap("m_ConfirmButton");
            game.Wait(0.1f);
            // With HasCompletedNewFtux cleared, confirming the reset message goes from SETTINGS
            // straight to GAME_SCENE.
            Assert.Contains(game.Log, line => line.Contains("Flow: SETTINGS --GO_TO_GAME_SCENE--> GAME_SCENE"));
        }
    }

    [Fact]
    public void J09_ConfigurationAndServerFilesServeTheLocalData()
    {
        using (GameSession game = new GameSession())
        {
            ArrayList order = GenericFunctions.GetConfigurationArrayList("CharacterCarouselOrder");

            Assert.Equal("LILY", order[0]);
            Assert.Equal(10, order.Count);
            Assert.NotEmpty(SegmentManager.Instance.Segments);
            // Segment ids are unique: the count of distinct ids equals the count of segments.
            Assert.Equal(SegmentManager.Instance.Segments.Count, SegmentManager.Instance.Segments.Select(segment => segment.SegmentId).Distinct().Count());
        }
    }

    [Fact]
    public void J10_ProgressSurvivesARestart()
    {
        string dataPath;
        using (GameSession first = new GameSession())
        {
            // GiveEmbers takes a float; the 25 embers read back as the integer 25 in the second
            // session.
            EmberManager.Instance.GiveEmbers("Test", 25f);
            SaveManager.Instance.HasViewedStable = true;
            first.Wait(0.1f);
            dataPath = first.DataPath;
        }

        // The second session opens on the first one's data folder, so its checks read what the
        // first session saved.
        using (GameSession second = new GameSession(dataPath))
        {
            Assert.Equal(25, EmberManager.Instance.CurrentEmbers);
            Assert.True(SaveManager.Instance.HasViewedStable);
        }
    }

    [Fact]
    public void J08_LaunchInterstitialFindsNoAdAndTheTreetopStays()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // The launch interstitial is requested but no ad shows, so the treetop stays current.
            Assert.Contains("SHOW Launch", AdNetwork.Requests);
            Assert.Equal("TREETOP", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J08_TheMainMenuShowsMoreAppsOnItsFirstVisit()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // The network is made reachable before the first main-menu visit; the test then
            // expects the More Apps anchor in the scene and a cache request.
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            game.Tap("m_MainMenuButton");
            game.Wait(3f);

            Assert.NotNull(GameObject.Find("MainMenu_MoreAppsAnchor(Clone)"));
            Assert.Contains("CACHE MoreApps", AdNetwork.Requests);
        }
    }

    [Fact]
    public void J11_GameLaunchReachesTheTelemetryLog()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            Assert.Contains("Log: Telemetry: SwrveMessage_GameLaunch", game.Log);
        }
    }

    [Fact]
    public void J12_TreetopFairyGuideSpeaksWhenItChangesItsIdle()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(26f))
        {
            // Over 26 s the fairy guide speaks exactly twice, both times TREE_EXIT, and no other
            // voiceover line appears.
            Assert.Equal(new[] { "Log: Voiceover: TREE_EXIT", "Log: Voiceover: TREE_EXIT" }, game.Log.Where(line => line.StartsWith("Log: Voiceover: ")));
        }
    }

    [Fact]
    public void J13_TreetopPlaysTheMenuMusicAndTheBleakAmbience()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // The menu music is the very first sound played, while the bleak ambience loop may
            // come at any point later.
            Assert.Equal("MUSIC m_MainMenuMusic", AudioManager.Instance.PlayLog[0]);
            Assert.Contains("LOOP Bleak m_BleakStart", AudioManager.Instance.PlayLog);
        }
    }
}
