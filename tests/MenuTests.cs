using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalriZa.Extensions;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void J14_SwipeChangesTheCentredCharacterAndPlayOpensTheStableOfAnUnlockedOne()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheMainMenu())
        {
            Assert.Equal("Lily", Centred().ItemId);

            Swipe(game, "left");
            Assert.Equal(Carousel().ComponentList[0], Centred());
            Assert.NotEqual("Lily", Centred().ItemId);

            Swipe(game, "right");
            Assert.Equal("Lily", Centred().ItemId);

            game.Tap("m_StartGameButton");
            Assert.Contains("Telemetry: MAIN_MENU.CHARACTER_SELECTED {character=Lily}", game.Log.Last(line => line.Contains("Telemetry:")));
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STABLE--> STABLE", game.Log.Last(line => line.Contains("Flow:")));
        }
    }

    [Fact]
    public void J15_TheNthEndlessFailOpensTheStoreForTheCheapestLockedCharacter()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            int frequency = ConfigurationManager.Instance.GetIntValue("CharacterUpsellFrequency", 0);
            SaveManager.Instance.CharacterUpsellCount = frequency - 2;

            ReturnFromAnEndlessFail(game);
            Assert.Equal("MAIN_MENU", game.CurrentViewKey);
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_STORE"));

            game.Tap("TreetopButton");
            game.Wait(4f);
            Assert.Equal("TREETOP", game.CurrentViewKey);

            ReturnFromAnEndlessFail(game);
            Assert.StartsWith("Log: Flow: MAIN_MENU --GO_TO_STORE--> STORE_POPUP", game.Log.Last(line => line.Contains("Flow:")));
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
            eCharacterId.CRIMSON.PurchaseCharacterWithEmbers();
            StoreExtensions.UpdateLockedItemCache();
            game.Tap("m_MainMenuButton");
            game.Wait(3f);

            List<LockableCarouselScrollDataItem> order = Carousel().ComponentList.Cast<LockableCarouselScrollDataItem>().ToList();
            Assert.Equal(new[] { "Lily", "Crimson" }, order.Skip(8).Select(item => item.ItemId));
            Assert.All(order.Take(8), item => Assert.True(item.IsLocked));
            Assert.Equal(order.Take(8).Select(item => item.EmberCost).OrderBy(cost => cost), order.Take(8).Select(item => item.EmberCost));
        }
    }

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
        Assert.StartsWith("swiped", Touches.Swipe(direction));
        game.Wait(2f);
    }

    /// <summary>
    /// Plays the part of the failed-run menu (not in the flow yet) after an endless run: it counts
    /// the run for the upsell and goes to the main menu with the endless-mode parameter.
    /// </summary>
    private static void ReturnFromAnEndlessFail(GameSession game)
    {
        IDictionary definitions = (IDictionary)typeof(FlowManager).GetField("m_Definitions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Flow);
        definitions["FAILED_RUN_MENU"] = definitions["TREETOP"];
        game.Flow.CurrentView.Key = "FAILED_RUN_MENU";
        SaveManager.Instance.CharacterUpsellCount++;
        game.Flow.TriggerAction("GO_TO_MAIN_MENU", new Dictionary<string, object> { { "PARAMETER_ENDLESS_MODE", false } });
        game.Wait(4f);
    }
}
