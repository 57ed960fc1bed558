/*
 * Drives the main-menu character carousel through GameSession. Each test builds a returning
 * player's session, reaches the main menu, swipes or taps as the host plays touches, and then
 * checks three things: the centred carousel entry, the telemetry and flow lines collected in the
 * session log, and save values. Carousel and Centred look the scene objects up again on every
 * call, so they see the current scene after a view change. Swipe and WaitFor advance simulated
 * time so that transitions settle before the next assertion. The upsell test runs two sessions
 * over one save folder, so the count saved by the first is what the second reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalriZa.Extensions;
using TrophySystem;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void J14_SwipeChangesTheCentredCharacterAndPlayOpensTheStableOfAnUnlockedOne()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // A returning player's carousel opens centred on Lily.
            Assert.Equal("Lily", Centred().ItemId);

            // After one left swipe the centred entry is the first in ComponentList, and that entry
            // is not Lily.
            Swipe(game, "left");
            Assert.Equal(Carousel().ComponentList[0], Centred());
            Assert.NotEqual("Lily", Centred().ItemId);

            // A right swipe undoes the left one and brings Lily back.
            Swipe(game, "right");
            Assert.Equal("Lily", Centred().ItemId);

            game.Tap("m_StartGameButton");
            // Last with a filter picks the newest matching line, so the check is on what this tap
            // produced. If no line matches, it throws and the test fails.
            Assert.Contains("Telemetry: MAIN_MENU.CHARACTER_SELECTED {character=Lily}", game.Log.Last(line => line.Contains("Telemetry:")));
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STABLE--> STABLE", game.Log.Last(line => line.Contains("Flow:")));
        }
    }

    [Fact]
    public void BackFromTheStableTheCentredCharacterStandsInLineWithTheCarousel()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            game.Tap("m_StartGameButton");
            game.Wait(3f);
            game.Tap("BackButton");
            game.Wait(3f);

            // Brought forward at once on the return, it stays in its carousel entry's plane.
            MainMenuCharacterBehaviour character = ((CarouselScrollDataItem)Centred()).Behaviour;
            Assert.True(character.IsReady);
            // Only the z coordinates are compared; x and y may differ.
            Assert.Equal(Centred().transform.position.z, character.transform.position.z);
        }
    }

    [Fact]
    public void J14_PlayOnACharacterJustBoughtWithEmbersOpensItsStable()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // Embers are granted before the menu opens, so the stable's EmberButton can pay for
            // the character.
            EmberManager.Instance.GiveEmbers("Test", 1800);
            game.Tap("m_MainMenuButton");
            game.Wait(3f);

            // From Lily, four right swipes land on Crimson in the carousel order this session
            // builds.
            for (int i = 0; i < 4; i++)
            {
                Swipe(game, "right");
            }

            Assert.Equal("Crimson", Centred().ItemId);
            // The first Play tap and the EmberButton buy Crimson. Only the second Play tap, after
            // the purchase, is checked.
            game.Tap("m_StartGameButton");
            game.Wait(2f);
            game.Tap("EmberButton");
            game.Wait(3f);

            game.Tap("m_StartGameButton");
            Assert.Contains("Telemetry: MAIN_MENU.CHARACTER_SELECTED {character=Crimson}", game.Log.Last(line => line.Contains("Telemetry:")));
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STABLE--> STABLE", game.Log.Last(line => line.Contains("Flow:")));
        }
    }

    [Fact]
    public void J14_TheFirstVisitPlaysTheCarouselAndTrophyVoiceovers()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // FIRST_RIDE is marked earned before the first main-menu visit. First throws if that
            // trophy is absent.
            TrophyManager.Instance.GetEarnedTrophies(false).First(trophy => trophy.Id == "FIRST_RIDE").IsEarned = true;
            game.Tap("m_MainMenuButton");
            game.Wait(3f);

            // Contains searches the whole log, so the two voiceovers may be logged in either
            // order.
            Assert.Contains("Log: Voiceover: SELECT_HORSE_SWIPE", game.Log);
            Assert.Contains("Log: Voiceover: FTUX_17_ACHIEVEMENTS", game.Log);
        }
    }

    [Fact]
    public void J15_TheNthEndlessFailOpensTheStoreForTheCheapestLockedCharacter()
    {
        string save;

        using (GameSession game = new GameSession())
        {
            save = game.DataPath;
            SaveManager.Instance.HasCompletedNewFtux = true;
            SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
            // Every one of Lily's achievements is completed, so her ride is endless, as
            // ReturnFromAnEndlessFail asserts.
            AchievementManager.Instance.GetAllAchievementsForCharacter(eCharacterId.LILY).ForEach(achievement => achievement.IsCompleted = true);
            int frequency = ConfigurationManager.Instance.GetIntValue("CharacterUpsellFrequency", 0);
            // The count starts two below the configured frequency. For example, with a frequency
            // of 5 it starts at 3: the first session's fail opens no store, and the next fail, in
            // the second session, opens it and resets the count to 0.
            SaveManager.Instance.CharacterUpsellCount = frequency - 2;

            ReturnFromAnEndlessFail(game);
            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_STORE"));
        }

        // The second session reuses the same save folder. The constructor restores statics, so
        // only what was saved carries over.
        using (GameSession game = new GameSession(save))
        {
            ReturnFromAnEndlessFail(game);
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STORE--> STORE_POPUP", game.Log.Last(line => line.Contains("Flow:")));
            // The whole log is searched because the locked-box event need not be the newest
            // telemetry line.
            Assert.Contains(game.Log, line => line.Contains("MAIN_MENU.LOCKED_BOX_CLICKED {character=Crimson}"));
            Assert.Equal("Crimson", Centred().ItemId);
            Assert.Equal("CRIMSON", SaveManager.Instance.CharacterUpsellLastChosen);
            Assert.Equal(0, SaveManager.Instance.CharacterUpsellCount);
        }
    }

    [Fact]
    public void PlayOnALockedCharacterOpensItsStorePage()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            // One left swipe from Lily reaches a locked entry, as the next assertion requires.
            Swipe(game, "left");
            string locked = Centred().ItemId;
            Assert.True(((LockableCarouselScrollDataItem)Centred()).IsLocked);

            game.Tap("m_StartGameButton");
            Assert.Contains("Telemetry: MAIN_MENU.LOCKED_BOX_CLICKED {character=" + locked + "}", game.Log.Last(line => line.Contains("Telemetry:")));
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STORE--> STORE_POPUP", game.Log.Last(line => line.Contains("Flow:")));
        }
    }

    [Fact]
    public void TheCarouselPutsLockedCharactersByPriceBeforeTheUnlockedOnesInTheConfiguredOrder()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            // Crimson is bought and the locked-item cache is refreshed before the menu opens, so
            // the carousel built on entry sees Crimson unlocked.
            eCharacterId.CRIMSON.PurchaseCharacterWithEmbers();
            StoreExtensions.UpdateLockedItemCache();
            game.Tap("m_MainMenuButton");
            game.Wait(3f);

            List<LockableCarouselScrollDataItem> order = Carousel().ComponentList.Cast<LockableCarouselScrollDataItem>().ToList();
            // The first eight entries are locked; Lily then Crimson follow them.
            Assert.Equal(new[] { "Lily", "Crimson" }, order.Skip(8).Select(item => item.ItemId));
            Assert.All(order.Take(8), item => Assert.True(item.IsLocked));
            // The costs must equal their own sorted sequence, so they must be ascending; equal
            // costs may come in any order.
            Assert.Equal(order.Take(8).Select(item => item.EmberCost).OrderBy(cost => cost), order.Take(8).Select(item => item.EmberCost));
        }
    }

    /// <summary>
    /// The object is looked up by name on every call. If no active object has that name, Find
    /// returns null and GetComponent throws.
    /// </summary>
    private static CarouselScrollItemController Carousel()
    {
        return GameObject.Find("Carousel").GetComponent<CarouselScrollItemController>();
    }

    private static ScrollDataItem Centred()
    {
        return Carousel().GetSelectedComponent();
    }

    private static void Swipe(GameSession game, string direction)
    {
        // The text returned by the host must start with "swiped", so a gesture that did not take
        // fails at once. The two seconds that follow let the carousel settle.
        Assert.StartsWith("swiped", Touches.Swipe(direction));
        game.Wait(2f);
    }

    /// <summary>
    /// From the intro, an endless ride of Lily (all her achievements earned) is lost: the failed-run
    /// popup counts the run for the upsell, and its main-menu button is tapped.
    /// </summary>
    private static void ReturnFromAnEndlessFail(GameSession game)
    {
        // Clears the ride values left by earlier sessions before the new ride starts.
        FrameUpdateVariables.Clear();
        WaitFor(game, "INTRO");
        // The flow action is fired directly, without a tap.
        game.Flow.TriggerAction("GO_TO_GAME_SCENE");
        WaitFor(game, "GAME_SCENE");
        game.Wait(3f);
        GameSceneView ride = (GameSceneView)game.Flow.CurrentView;
        // Guards the precondition: the ride must be endless for its fail to count toward the
        // upsell.
        Assert.True(ride.PlayerContext.RideDefinition.IsEndless);

        // The last heart lost and the continue declined.
        ride.PlayerContext.SetCurrentState(ePlayerStateId.FAILEDRUN_STATE);
        WaitFor(game, "FAILED_RUN_MENU");
        game.Tap("m_MainMenuButton");
        WaitFor(game, "MAIN_MENU");
        // Gives the main menu four seconds to act on the upsell count.
        game.Wait(4f);
    }

    private static void WaitFor(GameSession game, string viewKey)
    {
        // Polls at most 300 steps of 0.1 s, which is 30 s of simulated time. The assertion after
        // the loop reports the expected and actual keys on a timeout.
        for (int i = 0; i < 300 && game.CurrentViewKey != viewKey; i++)
        {
            game.Wait(0.1f);
        }

        Assert.Equal(viewKey, game.CurrentViewKey);
    }
}
