/*
 * Plays the stable screen of a returning player through taps and drags, and checks the results in
 * save data, ember balance, log lines and the screen dump. AtTheStable opens the stable from the
 * main menu and runs an optional setup action first, so the saved values are in place before the
 * stable opens. Restarted reopens a saved data path and walks back to the stable, so tests that
 * span a restart keep game.DataPath from their first session. Choose taps an activity and waits
 * for the wheel to turn, and most tests choose Food before going on. The last tests call
 * StableDataManager directly on a bare session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StableTests
{
    /// <summary>
    /// Short aliases for the two activities the assertions compare against.
    /// </summary>
    private const ActivityScrollableObject.eActivity FOOD = ActivityScrollableObject.eActivity.FOOD;
    private const ActivityScrollableObject.eActivity ARMOR = ActivityScrollableObject.eActivity.ARMOR;

    [Fact]
    public void J22_PlayOnTheCentredCharacterOpensItsStableAndPlayRides()
    {
        using (GameSession game = AtTheStable())
        {
            // The stable opens on Lily, the centred character, with her stable object in the
            // scene.
            Assert.NotNull(GameObject.Find("LilyStable"));
            Assert.Equal(eCharacterId.LILY, ((StableView)game.Flow.CurrentView).CharacterId);

            game.Tap("PlayButton");

            Assert.Contains(game.Log, line => line.Contains("Flow: STABLE --PLAY--> GAME_SCENE"));
        }
    }

    [Fact]
    public void J22_WithNoEnergyLeftPlayShakesTheMeterInstead()
    {
        // The near-empty appetite is saved before Play is tapped on the main menu.
        using (GameSession game = AtTheStable(() => SaveManager.Instance.Save("LILY_Appetite", 0.05f)))
        {
            // A meter under a tenth shows as empty.
            Assert.Equal(0f, StableDataManager.Instance.GetHappinessPoints(eCharacterId.LILY));
            // GameObject.Find returns null if the mark is not active, and reading .transform would
            // then throw.
            Transform warning = GameObject.Find("m_ExclamationMark").transform;

            game.Tap("PlayButton");
            game.Wait(0.5f);

            // No flow line with the PLAY action appears, the view stays the stable, and the
            // warning mark has grown.
            Assert.DoesNotContain(game.Log, line => line.Contains("--PLAY-->"));
            // The warning mark grows past its size.
            Assert.True(warning.localScale.x > 1f);
            Assert.Equal("STABLE", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J12_AFirstVisitPlaysTheWheelHintAfterItsLineAndTheDecorLineSavesTheRoomAsViewed()
    {
        using (GameSession game = AtTheStable())
        {
            // Only voiceover lines are kept, in log order.
            List<string> told = game.Log.Where(line => line.Contains("Voiceover:")).ToList();
            // Skip(Count - 2) keeps the last two lines. With fewer than two lines it keeps them
            // all, and the comparison fails.
            Assert.Equal(new[] { "Log: Voiceover: FTUX_03_WHEEL", "Log: Voiceover: WHEEL_HINT" }, told.Skip(told.Count - 2));

            // Alternates Food and Decor twice, so the Decor activity is reached twice.
            foreach (string activity in new[] { "Food", "Decor", "Food", "Decor" })
            {
                Choose(game, activity);
            }

            Assert.True(SaveManager.Instance.HasViewedRoom);
            // Across two visits to Decor, its voiceover is logged exactly once.
            Assert.Single(game.Log, line => line.Contains("Voiceover: FTUX_11_ROOM_DECOR"));
        }
    }

    [Fact]
    public void ATapOnAnActivityThatSlipsAFewPixelsStillTurnsTheWheelToIt()
    {
        using (GameSession game = AtTheStable())
        {
            ActivityRotationScroller wheel = (ActivityRotationScroller)UnityEngine.Object.FindObjectOfType(typeof(ActivityRotationScroller));

            // The finger slides two pixels along the rim over the touch's frames before it lifts.
            Drag("Food", 1f, 2f);
            // Gives the wheel 1.5 s to settle before reading which element is closest.
            game.Wait(1.5f);

            Assert.Equal(FOOD, ((ActivityScrollableObject)wheel.GetClosestElement()).ActivityName);
        }
    }

    [Fact]
    public void ATapOnTheArmourActivityStraightAwayTurnsTheWheelBackwardsToIt()
    {
        using (GameSession game = AtTheStable())
        {
            ActivityRotationScroller wheel = (ActivityRotationScroller)UnityEngine.Object.FindObjectOfType(typeof(ActivityRotationScroller));

            // Armor is chosen straight from the stable's start, without going through Food first.
            Choose(game, "Armor");

            Assert.Equal(ARMOR, ((ActivityScrollableObject)wheel.GetClosestElement()).ActivityName);
        }
    }

    [Fact]
    public void J23_ThreeStrokesOfTheBrushFromTheTrayCleanTheDirtyParts()
    {
        using (GameSession game = AtTheStable(() =>
        {
            // Body and legs start at 0.8 cleanliness, so both parts need cleaning.
            SaveManager.Instance.Save("LILY_Cleanliness_BODY", 0.8f);
            SaveManager.Instance.Save("LILY_Cleanliness_LEGS", 0.8f);
        }))
        {
            Choose(game, "Brush");

            // Three drags of 600 pixels in y from the tray's second slot, one second apart.
            for (int stroke = 0; stroke < 3; stroke++)
            {
                Drag("Slot2", 0f, 600f);
                game.Wait(1f);
            }

            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
            // Load's default is 0, so a missing key reads 0 and fails the check.
            Assert.Equal(1f, SaveManager.Instance.Load("LILY_Cleanliness_BODY", 0f));
            Assert.Equal(1f, SaveManager.Instance.Load("LILY_Cleanliness_LEGS", 0f));
        }
    }

    [Fact]
    public void J24_FoodDraggedToTheMouthRaisesTheAppetiteAndIsUsedUp()
    {
        // Two carrots are owned before the stable opens.
        using (GameSession game = AtTheStable(() => StableDataManager.Instance.BuyItem("CARROT", FOOD, 2)))
        {
            Choose(game, "Food");

            Drag("Slot3", 0f, 600f);

            // The appetite must be 0.7 after rounding to three decimals.
            Assert.Equal(0.7f, SaveManager.Instance.Load("LILY_Appetite", 0f), 3);
            // One carrot is used up by the drag, leaving one of the two.
            Assert.Equal(1, StableDataManager.Instance.FoodItemQuantityOwned("CARROT"));
        }
    }

    [Fact]
    public void J25_TappingAnOwnedPieceEquipsItForTheRideAndTappingAgainTakesItOff()
    {
        using (GameSession game = AtTheStable(() => StableDataManager.Instance.BuyItem("LILY_PETAL_HEAD", ARMOR)))
        {
            // The view's CharacterData is held so that the taps' effect on its enhancements can be
            // read afterwards.
            CharacterData character = ((StableView)game.Flow.CurrentView).CharacterData;
            Choose(game, "Food");
            Choose(game, "Armor");

            // The first tap equips the piece, which adds its id to the saved ArmorData string and
            // PETAL to the enhancements.
            game.Tap("Slot2");
            Assert.Contains("LILY_PETAL_HEAD", SaveManager.Instance.Load("ArmorData", string.Empty));
            Assert.Equal(new[] { eArmourId.eEnhancement.PETAL }, character.Enhancements);

            // The second tap on the same slot removes the enhancement and the selection.
            game.Tap("Slot2");
            Assert.Empty(character.Enhancements);
            Assert.False(StableDataManager.Instance.IsSelected((eArmourId)"LILY_PETAL_HEAD", eCharacterId.LILY));
        }
    }

    [Fact]
    public void J26_AStickerBoughtAndMovedIsBackAfterARestartAndTheStableStillFeedsAndRides()
    {
        // The first session's data path is kept so the second session opens the same save.
        string save;

        using (GameSession game = AtTheStable(() => EmberManager.Instance.GiveEmbers("Test", 100)))
        {
            save = game.DataPath;
            Choose(game, "Food");
            Choose(game, "Decor");
            // In Decor, the second slot opens the purchase popup for the first Lily sticker.
            game.Tap("Slot2");
            game.Wait(0.5f);
            Assert.Contains("m_TitleText: Lily Sticker 1", game.Screen());
            game.Tap("BuyButton");
            game.Wait(1f);

            // Moves the placed sticker 200 pixels in x and -100 in y.
            Drag("LILY_01", 200f, -100f);
            game.Wait(1f);
            // Going back and waiting lets the stable leave before the session is disposed.
            game.Tap("BackButton");
            game.Wait(3f);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }

        using (GameSession game = Restarted(save))
        {
            Vector3 sticker = ((DroppedItem)UnityEngine.Object.FindObjectOfType(typeof(DroppedItem))).transform.position;
            // After the restart the sticker must sit at positive x and negative y, the quadrant
            // the drag moved it toward.
            Assert.True(sticker.x > 0f && sticker.y < 0f);
            Assert.NotNull(GameObject.Find("LilyStable"));
            // Feeding and riding must still work in the reloaded stable.
            float appetite = StableDataManager.Instance.GetAppetite(eCharacterId.LILY);

            Choose(game, "Food");
            Drag("Slot2", 0f, 600f);
            Assert.True(StableDataManager.Instance.GetAppetite(eCharacterId.LILY) > appetite);

            game.Tap("PlayButton");
            game.Wait(3f);
            Assert.Equal("GAME_SCENE", game.CurrentViewKey);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    [Fact]
    public void J27_BuyingALockedTrayItemSpendsEmbersAndPutsItOnThePlate()
    {
        using (GameSession game = AtTheStable(() => EmberManager.Instance.GiveEmbers("Test", 100)))
        {
            Choose(game, "Food");

            // The third food slot is locked, so tapping it opens the purchase popup for the
            // carrot.
            game.Tap("Slot3");
            game.Wait(0.5f);
            Assert.Equal("ITEM_PURCHASE_POPUP", game.CurrentViewKey);
            Assert.Contains("m_TitleText: Carrot", game.Screen());

            game.Tap("BuyButton");
            game.Wait(1f);

            Assert.Equal("STABLE", game.CurrentViewKey);
            // 100 embers minus the carrot's price of 10 leaves 90.
            Assert.Equal(90, EmberManager.Instance.CurrentEmbers);
            Assert.Equal(1, StableDataManager.Instance.FoodItemQuantityOwned("CARROT"));
            // The bought carrot becomes the food controller's current item.
            Assert.Equal("CARROT", ((FoodGameController)UnityEngine.Object.FindObjectOfType(typeof(FoodGameController))).CurrentItemId);
        }
    }

    [Fact]
    public void J27_AShortBalanceOpensTheEmberStoreAndBuysNothing()
    {
        // No embers are given, so the balance cannot cover the price.
        using (GameSession game = AtTheStable())
        {
            Choose(game, "Food");
            game.Tap("Slot3");
            game.Wait(0.5f);

            // Buying with a short balance moves the flow to the ember store popup and buys
            // nothing.
            game.Tap("BuyButton");

            Assert.Contains(game.Log, line => line.Contains("Flow: ITEM_PURCHASE_POPUP --GO_TO_EMBER_STORE_POPUP--> EMBER_STORE_POPUP"));
            Assert.Equal(0, StableDataManager.Instance.FoodItemQuantityOwned("CARROT"));
        }
    }

    [Fact]
    public void J27_TheArmourPurchaseVoiceoverIsToldOnTheBuyNotWhenThePopupOpens()
    {
        using (GameSession game = AtTheStable(() =>
        {
            // With the armour confirmation marked as viewed, buying goes straight through.
            SaveManager.Instance.HasViewedArmourConfirmation = true;
            EmberManager.Instance.GiveEmbers("Test", 100);
        }))
        {
            Choose(game, "Food");
            Choose(game, "Armor");
            List<object> told = new List<object>();
            game.Tap("Slot2");
            ItemPurchaseManager manager = (ItemPurchaseManager)UnityEngine.Object.FindObjectOfType(typeof(ItemPurchaseManager));
            // The listener is registered after the tap and before the wait, so it catches anything
            // sent while the popup opens.
            manager.RegisterObserver(new Listener(told));
            game.Wait(0.5f);
            Assert.Empty(told);

            game.Tap("BuyButton");

            // Exactly one notification, a string-keyed dictionary, must arrive on the buy, and one
            // of its values is the armour-purchased event.
            Dictionary<string, object> vo = Assert.IsType<Dictionary<string, object>>(Assert.Single(told));
            Assert.Contains(ItemPurchaseManager.ARMOR_PURCHASED_EVENT, vo.Values);
        }
    }

    [Fact]
    public void J28_FillingTheMeterDropsEmbersThatATapCollects()
    {
        // Appetite starts at 0.9, so a single feed fills the meter.
        using (GameSession game = AtTheStable(() => SaveManager.Instance.Save("LILY_Appetite", 0.9f)))
        {
            Choose(game, "Food");
            int before = EmberManager.Instance.CurrentEmbers;

            Drag("Slot2", 0f, 600f);
            Assert.Contains(game.Log, line => line.Contains("Telemetry: FEEDING.COMPLETED"));
            game.Wait(1.5f);

            game.Tap("EmberButton");
            game.Wait(1f);

            // Tapping the ember button collects three embers.
            Assert.Equal(before + 3, EmberManager.Instance.CurrentEmbers);
            Assert.True(SaveManager.Instance.EmberGameFtuxComplete);
        }
    }

    [Fact]
    public void J29_TheFoodTutorialRunsOnceUntilTheCharacterIsFed()
    {
        using (GameSession game = AtTheStable())
        {
            // Counting this exact line later shows how many times the tutorial started.
            const string started = "Telemetry: STABLE_FTUX.STARTED {activity=FoodFtux}";
            Choose(game, "Food");
            Assert.Contains(game.Log, line => line.Contains(started));

            Drag("Slot2", 0f, 600f);
            // One feed completes the food tutorial.
            Assert.True(SaveManager.Instance.FoodFtuxComplete);

            // Leaving Food and coming back must not log a second start.
            Choose(game, "Brush");
            Choose(game, "Food");
            Assert.Single(game.Log, line => line.Contains(started));
        }
    }

    [Fact]
    public void J29_TheArmourTutorialEndsOnceAPieceIsBoughtAndIsNotTaughtAgain()
    {
        // 700 embers cover both armour purchases below.
        using (GameSession game = AtTheStable(() => EmberManager.Instance.GiveEmbers("Test", 700)))
        {
            Choose(game, "Food");
            Choose(game, "Armor");
            Assert.Contains(game.Log, line => line.Contains("Telemetry: STABLE_FTUX.STARTED {activity=ArmorFtux}"));

            // A drag along the tray brings its last piece into reach.
            Drag("Slot4", -600f, 0f);
            game.Wait(2f);
            game.Tap("Slot2");
            game.Wait(0.5f);
            // After the drag, the second slot shows the leg piece.
            Assert.Contains("m_TitleText: Ember Leg Armour", game.Screen());
            game.Tap("BuyButton");
            game.Wait(1.5f);
            Assert.True(SaveManager.Instance.ArmorFtuxComplete);

            // The second purchase taps slot and buy without a wait between them.
            game.Tap("Slot1");
            game.Tap("BuyButton");
            game.Wait(1.5f);

            Assert.True(StableDataManager.Instance.IsPurchased((eArmourId)"LILY_EMBER_LEGS"));
            Assert.True(StableDataManager.Instance.IsPurchased((eArmourId)"LILY_EMBER_BODY"));
            // Two purchases log the tutorial's completion only once.
            Assert.Single(game.Log, line => line.Contains("Telemetry: STABLE_FTUX.COMPLETED {activity=ArmorFtux}"));
        }
    }

    [Fact]
    public void J29_APopupClosedUnboughtPointsAtTheTrayAgainAndTheLegendEndsTheArmourTutorial()
    {
        using (GameSession game = AtTheStable(() => EmberManager.Instance.GiveEmbers("Test", 100)))
        {
            Choose(game, "Food");
            // Opening the fourth slot's popup and closing it unbought sets the food tutorial back
            // to its ITEM_IN_TRAY hint.
            game.Tap("Slot4");
            game.Wait(0.5f);
            game.Tap("CloseButton");
            game.Wait(1f);
            Assert.Equal("ITEM_IN_TRAY", GameObject.Find("FoodFtux").GetComponent<ActivityFtuxContext>().CurrentState.StateId);

            Choose(game, "Armor");
            game.Tap("Slot2");
            game.Wait(0.5f);
            game.Tap("BuyButton");
            game.Wait(1f);
            // After an armour purchase, tapping the legend deactivates the armour tutorial, and
            // its completion is logged once.
            game.Tap("Legend");

            Assert.False(GameObject.Find("ArmorFtux").GetComponent<ActivityFtuxContext>().isActive);
            Assert.Single(game.Log, line => line.Contains("Telemetry: STABLE_FTUX.COMPLETED {activity=ArmorFtux}"));
        }
    }

    [Fact]
    public void J29_AfterAFeedAnIdleHungryCharacterThinksOfFood()
    {
        using (GameSession game = AtTheStable(() =>
        {
            // Both tutorials are marked done and the appetite is set to 0.7, so the character is
            // still hungry after a feed.
            SaveManager.Instance.FoodFtuxComplete = true;
            SaveManager.Instance.BrushFtuxComplete = true;
            SaveManager.Instance.Save("LILY_Appetite", 0.7f);
        }))
        {
            Choose(game, "Food");
            Drag("Slot2", 0f, 600f);

            // Fifteen idle seconds after the feed, the bubble hint must be showing.
            game.Wait(15f);

            Assert.True(((BubbleHint)UnityEngine.Object.FindObjectOfType(typeof(BubbleHint))).IsShowing);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    [Fact]
    public void J29_AfterItsTutorialAnIdleActivityPointsAtTheTrayAgain()
    {
        // The lambda assignment is used as the Action body; it marks the food tutorial as done.
        using (GameSession game = AtTheStable(() => SaveManager.Instance.FoodFtuxComplete = true))
        {
            Choose(game, "Food");
            // No hint shows right after choosing Food; after 11 idle seconds the tray hint
            // returns.
            State hint = GameObject.Find("FoodFtux").GetComponent<ActivityFtuxContext>().CurrentState;
            Assert.Null(hint);

            game.Wait(11f);

            hint = GameObject.Find("FoodFtux").GetComponent<ActivityFtuxContext>().CurrentState;
            Assert.Equal("ITEM_IN_TRAY", hint.StateId);
        }
    }

    [Fact]
    public void J30_ArmourBoughtInTheStableIsWornAndOwnedAfterARestart()
    {
        string save;

        using (GameSession game = AtTheStable(() => EmberManager.Instance.GiveEmbers("Test", 500)))
        {
            save = game.DataPath;
            Choose(game, "Food");
            Choose(game, "Armor");
            game.Tap("Slot2");
            game.Tap("BuyButton");
            // The piece is bought and the session disposed without any further step, so the
            // purchase has to be saved by then.
            game.Wait(1.5f);
        }

        using (GameSession game = Restarted(save))
        {
            // 500 embers minus a price of 100 leaves 400 after the restart.
            Assert.Equal(400, EmberManager.Instance.CurrentEmbers);
            Assert.True(StableDataManager.Instance.IsPurchased((eArmourId)"LILY_PETAL_HEAD"));
            Assert.Equal(new[] { eArmourId.eEnhancement.PETAL }, ((StableView)game.Flow.CurrentView).CharacterData.Enhancements);
        }
    }

    [Fact]
    public void J30_PricesComeFromTheConfigurationAndAFreeItemIsOwned()
    {
        using (GameSession game = new GameSession())
        {
            // The session runs for one second before the prices are read.
            game.Wait(1f);

            Assert.Equal(150, StableDataManager.Instance.GetPrice("LILY_PETAL_BODY"));
            Assert.Equal(300, StableDataManager.Instance.GetPrice("FLAME"));
            Assert.Equal(75, StableDataManager.Instance.GetPrice("ROSE_03"));
            // APPLE counts as purchased without any purchase, while CARROT does not.
            Assert.True(StableDataManager.Instance.IsPurchased((eFoodId)"APPLE"));
            Assert.False(StableDataManager.Instance.IsPurchased((eFoodId)"CARROT"));
        }
    }

    [Fact]
    public void J30_ARideWearsTheMetersDownByTheConfiguredAmounts()
    {
        using (GameSession game = new GameSession())
        {
            game.Wait(1f);
            // The first ride is marked done before the ride's wear is applied to ROSE.
            SaveManager.Instance.HasCompletedNewFtux = true;

            StableDataManager.Instance.PostRun(eCharacterId.ROSE);

            // Compared after rounding to three decimals.
            Assert.Equal(0.4f, StableDataManager.Instance.GetAppetite(eCharacterId.ROSE), 3);
            Assert.Equal(0.35f, StableDataManager.Instance.GetCleanliness(eCharacterId.ROSE, eBodyPartId.LEGS), 3);
        }
    }

    [Fact]
    public void J30_AnotherPieceForTheSameBodyPartTakesTheFirstOff()
    {
        using (GameSession game = new GameSession())
        {
            game.Wait(1f);

            // Head, body, then another head: the second head replaces the first, leaving
            // [EMBER_BODY, HEART_HEAD] in that order.
            StableDataManager.Instance.SelectItem("LILY_PETAL_HEAD", ARMOR, eCharacterId.LILY);
            StableDataManager.Instance.SelectItem("LILY_EMBER_BODY", ARMOR, eCharacterId.LILY);
            StableDataManager.Instance.SelectItem("LILY_HEART_HEAD", ARMOR, eCharacterId.LILY);

            Assert.Equal(new eArmourId[] { "LILY_EMBER_BODY", "LILY_HEART_HEAD" }, StableDataManager.Instance.GetEquippedArmours(eCharacterId.LILY));
        }
    }

    /// <summary>
    /// A returning player at the main menu taps Play on the centred character (Lily).
    /// </summary>
    private static GameSession AtTheStable(Action beforePlay = null)
    {
        // The session starts as a returning player already at the main menu.
        GameSession game = GameSession.ReturningPlayerAtTheMainMenu();

        if (beforePlay != null)
        {
            // The setup runs while the main menu is up, before the stable opens.
            beforePlay();
        }

        game.Tap("m_StartGameButton");
        game.Wait(3f);
        // Three seconds after Play, the stable must be the current view, or the test fails here.
        Assert.Equal("STABLE", game.CurrentViewKey);
        return game;
    }

    /// <summary>
    /// A new session on the same save, back in the stable.
    /// </summary>
    private static GameSession Restarted(string save)
    {
        // The session opens on the given save path, and the stable is reached again through the
        // main menu button and Play.
        GameSession game = new GameSession(save);
        game.Wait(4f);
        game.Tap("m_MainMenuButton");
        game.Wait(3f);
        game.Tap("m_StartGameButton");
        game.Wait(3f);
        Assert.Equal("STABLE", game.CurrentViewKey);
        return game;
    }

    /// <summary>
    /// Turns the activity wheel to the named activity.
    /// </summary>
    private static void Choose(GameSession game, string activity)
    {
        game.Tap(activity);
        // Gives the wheel 1.5 s to turn before the next step.
        game.Wait(1.5f);
    }

    private static void Drag(string objectName, float x, float y)
    {
        // The drag's result text must begin with "dragged"; anything else fails the calling test.
        Assert.StartsWith("dragged", Touches.Drag(objectName, x, y));
    }

    private sealed class Listener : IObserver
    {
        /// <summary>
        /// The list is owned by the test, and each notification's argument is appended to it in
        /// arrival order.
        /// </summary>
        private readonly List<object> m_Told;

        public Listener(List<object> told)
        {
            m_Told = told;
        }

        public void OnNotify(ISubject subject, object args)
        {
            m_Told.Add(args);
        }
    }
}
