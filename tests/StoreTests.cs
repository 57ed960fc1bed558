/*
 * Drives a GameSession through the character store, the ember store and the HUD with taps and
 * waits, then checks view keys, screen text and the shared EmberManager balance. Each test starts
 * from AtTheMainMenuWith, which leaves a returning player on the main menu holding a given
 * balance. OpenTheStore raises GO_TO_STORE with a character and its ember cost.
 * BuyTheSmallPackPastTheAgeGate leaves a real-money purchase pending at the app store's dialog,
 * which a test then confirms either after or without AppStore.MarkBought. Real-money and ad paths
 * set Player.InternetReachability or load AdNetwork placements first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JalriZa.Extensions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

public class StoreTests
{
    [Fact]
    public void J16_ACharacterBoughtWithEmbersIsUnlockedForGood()
    {
        // Kept past the first session so that a second session can reopen the same save and show
        // whether the unlock and the spent embers persisted.
        string dataPath;

        using (GameSession game = AtTheMainMenuWith(2000))
        {
            Assert.True(eCharacterId.CRIMSON.IsItemLocked());
            OpenTheStore(game, eCharacterId.CRIMSON);
            Assert.Contains("m_EmberText: 1500", game.Screen());

            game.Tap("EmberButton");
            game.Wait(1f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            // LastActiveViewKey shows that the main menu was reached by closing the store popup,
            // not by some other route.
            Assert.Equal("STORE_POPUP", game.Flow.LastActiveViewKey);
            Assert.Equal(new[] { "Crimson" }, UnlockedPacks(game.Flow.CurrentView));
            Assert.Contains("m_CounterText: 500", game.Screen());
            Assert.False(eCharacterId.CRIMSON.IsItemLocked());
            dataPath = game.DataPath;
        }

        // Reopens from the first session's DataPath; the short wait lets the save load before the
        // assertions.
        using (GameSession game = new GameSession(dataPath))
        {
            game.Wait(1.2f);

            Assert.False(eCharacterId.CRIMSON.IsItemLocked());
            Assert.Equal(500, EmberManager.Instance.CurrentEmbers);
        }
    }

    [Fact]
    public void J16_ACharacterPaidForWithRealMoneyIsUnlocked()
    {
        using (GameSession game = AtTheMainMenuWith(0))
        {
            // The real-money path is run online, as in BuyTheSmallPackPastTheAgeGate.
            Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            OpenTheStore(game, eCharacterId.CRIMSON);
            game.Tap("BuyButton");
            game.Wait(0.2f);
            game.AnswerAgeGate(true);
            game.Wait(0.2f);
            game.Tap("m_ConfirmButton");
            game.Wait(0.5f);
            // Confirming the dialog does not unlock the character; it stays locked until the app
            // store reports the purchase.
            Assert.True(eCharacterId.CRIMSON.IsItemLocked());

            // Completing the purchase at the app store is enough: one second later the game is
            // back on the main menu with Crimson unlocked.
            AppStore.MarkBought("CRIMSON");
            game.Wait(1f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            Assert.Equal(new[] { "Crimson" }, UnlockedPacks(game.Flow.CurrentView));
            Assert.False(eCharacterId.CRIMSON.IsItemLocked());
        }
    }

    [Fact]
    public void J17_AnEmberPackPaidForAddsItsEmbers()
    {
        using (GameSession game = AtTheMainMenuWith(200))
        {
            BuyTheSmallPackPastTheAgeGate(game);

            // Marked bought before the pending dialog is confirmed; the small pack gives 500, so
            // 200 becomes 700.
            AppStore.MarkBought("EMBER_PACK_SMALL");
            game.Tap("m_ConfirmButton");
            game.Wait(5f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            Assert.Equal(700, EmberManager.Instance.CurrentEmbers);
            Assert.Contains("m_CounterText: 700", game.Screen());
        }
    }

    [Fact]
    public void J17_TheEmberStoresRealMoneyPackIsNotPaidFor()
    {
        using (GameSession game = AtTheMainMenuWith(200))
        {
            BuyTheSmallPackPastTheAgeGate(game);
            // Without MarkBought the purchase stays pending, so confirming returns to the ember
            // store and the balance stays at 200.
            Assert.Contains("m_MessageText: Your purchase is taking longer than expected.", game.Screen());

            game.Tap("m_ConfirmButton");
            game.Wait(0.5f);

            Assert.Equal("EMBER_STORE_POPUP", game.CurrentViewKey);
            Assert.Equal(200, EmberManager.Instance.CurrentEmbers);
            Assert.Contains("m_CounterText: 200", game.Screen());
        }
    }

    [Fact]
    public void J18_TheHudShowsTheBalanceItsPlusOpensTheEmberStoreAndTheRideCountsFromZero()
    {
        using (GameSession game = AtTheMainMenuWith(1234))
        {
            Assert.Contains("m_CounterText: 1234", game.Screen());

            game.Tap("m_EmberStoreButton");
            game.Wait(0.5f);

            Assert.Equal("EMBER_STORE_POPUP", game.CurrentViewKey);
            // 500 is the small pack's amount, the same one added in the J17 purchase test.
            Assert.Contains("SmallEmbers: x 500", game.Screen());

            // The ride's counter counts the ride's embers, from 0.
            game.Tap("CloseButton");
            game.Wait(1f);
            game.Tap("m_StartGameButton");
            game.Wait(3f);
            game.Tap("PlayButton");
            game.Wait(0.1f);
            Assert.Equal("GAME_SCENE", game.CurrentViewKey);
            Assert.Contains("m_CounterText: 0", game.Screen());
        }
    }

    [Fact]
    public void AShortBalanceOpensTheEmberStoreAndBuysNothing()
    {
        // 1499 is one short of Crimson's 1500, so tapping the ember button opens the ember store
        // instead, and nothing is spent or unlocked.
        using (GameSession game = AtTheMainMenuWith(1499))
        {
            OpenTheStore(game, eCharacterId.CRIMSON);

            game.Tap("EmberButton");
            game.Wait(0.5f);

            Assert.Equal("EMBER_STORE_POPUP", game.CurrentViewKey);
            Assert.Equal(1499, EmberManager.Instance.CurrentEmbers);
            Assert.True(eCharacterId.CRIMSON.IsItemLocked());
        }
    }

    [Fact]
    public void J17_TheEmberStoresAdPackIsOfferedWithAnAdLoadedAndGivesItsEmbersForTheAd()
    {
        using (GameSession game = AtTheMainMenuWith(0))
        {
            game.Tap("m_EmberStoreButton");
            game.Wait(0.5f);
            // With no ad loaded, the ember store lists no ad pack.
            Assert.DoesNotContain("AdEmbers", game.Screen());
            game.Tap("CloseButton");
            game.Wait(1f);

            AdNetwork.Load("Reward");
            // Both placements are loaded before the second visit; only then does the ad pack
            // appear, worth 25.
            AdNetwork.Load("EMBER_STORE");
            game.Tap("m_EmberStoreButton");
            game.Wait(0.5f);
            Assert.Contains("AdEmbers: x 25", game.Screen());

            game.Tap("AdButton");
            game.Wait(0.2f);
            game.AnswerAgeGate(true);
            game.Wait(3f);

            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            // Starting from 0, watching the ad leaves exactly the pack's 25.
            Assert.Equal(25, EmberManager.Instance.CurrentEmbers);
            Assert.Contains("m_CounterText: 25", game.Screen());
        }
    }

    /// <summary>
    /// Online, the player asks the ember store for its small pack and answers the age gate: the
    /// purchase is left to the app store, which shows its pending dialog.
    /// </summary>
    private static void BuyTheSmallPackPastTheAgeGate(GameSession game)
    {
        Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        game.Tap("m_EmberStoreButton");
        game.Wait(0.5f);
        game.Tap("SmallBuyButton");
        game.Wait(0.2f);
        game.AnswerAgeGate(true);
        game.Wait(0.2f);
        Assert.Equal("DIALOG_PROMPT", game.CurrentViewKey);
    }

    /// <summary>
    /// A returning player with this balance who went on from the treetop to the main menu.
    /// </summary>
    private static GameSession AtTheMainMenuWith(int embers)
    {
        // Embers are given before moving on, so the main menu's HUD counter already shows the
        // balance when the view key is checked.
        GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f);
        EmberManager.Instance.GiveEmbers("Test", embers);
        game.Tap("m_MainMenuButton");
        game.Wait(3f);
        Assert.Equal("MAIN_MENU", game.CurrentViewKey);
        return game;
    }

    /// <summary>
    /// What the main menu's store button does for the character.
    /// </summary>
    private static void OpenTheStore(GameSession game, eCharacterId characterId)
    {
        // Holds the character and its ember cost, the two parameters GO_TO_STORE is given here.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("CHARACTER_ID", characterId);
        parameters.Add("EMBER_STORE", characterId.GetEmberCost());
        game.Flow.TriggerAction("GO_TO_STORE", parameters);
        game.Wait(0.5f);
        Assert.Equal("STORE_POPUP", game.CurrentViewKey);
    }

    /// <summary>
    /// The packs the main menu was told the store unlocked (UNLOCKED_PACK_NAMES).
    /// </summary>
    private static List<string> UnlockedPacks(View mainMenu)
    {
        // GetField returns null if the field is renamed, so this line then throws a
        // NullReferenceException; the cast fails if the field's type changes.
        return (List<string>)typeof(MainMenuView).GetField("m_UnlockedPacks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainMenu);
    }
}
