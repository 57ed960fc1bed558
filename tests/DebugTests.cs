/*
 * Drives debug views and debug actions through a GameSession, then checks the game state they
 * leave behind. J47 picks the desert and two segments and expects a ride that loops them, and J48
 * expects fourteen trophy banners whose handlers keep a trophy's earned, revealed and collected
 * flags consistent. J49 fills several managers and expects the force-reset button to clear them
 * and hide every treetop branch, and the last two tests check that a lock outlives its session and
 * that missing hair data gives empty tables. Where a widget cannot be clicked, a test sets the
 * dropdown value or calls the banner handler itself and reads private toggles by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalriZa.Extensions;
using TrophySystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugTests
{
    [Fact]
    public void J47_SegmentSelectionStartsARideOfTheChosenBiomeThatLoopsTheChosenSegments()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        using (SegmentsPassed passed = new SegmentsPassed())
        {
            // Nothing in the game opens the view: only its flow action does.
            game.Flow.TriggerAction("GO_TO_SEGMENT_SELECTION");
            game.Wait(3f);
            game.Tap("DESERT");
            game.Wait(1f);
            game.Tap("AddButton");

            // The stand-in's dropdown cannot be opened: the second one is set as a pick would set it.
            Dropdown second = GameObject.Find("Segments").transform.Find("2").GetComponentInChildren<Dropdown>();
            // FindIndex gives -1 when no option has that text, and the dropdown setter clamps -1
            // to 0 when options exist. A renamed segment would therefore quietly pick the first
            // option and fail only at the later asserts.
            second.value = second.options.FindIndex(option => option.text == "HARD_BOULDER_01");
            game.Tap("NextButton");
            game.Wait(12f);

            Assert.Equal("GAME_SCENE", game.CurrentViewKey);
            RideDefinition ride = ((GameSceneView)game.Flow.CurrentView).PlayerContext.RideDefinition;
            Assert.Equal(new[] { eBiomeId.DESERT }, ride.BiomeEncounterOrder);
            Assert.Equal(new[] { "EASY_BUSHES_01", "HARD_BOULDER_01" }, ride.LoopingSegments.Select(segment => segment.SegmentId));
            // The ids run easy, hard, then easy again, which shows the ride went back to the first
            // chosen segment after the second, so the pair loops instead of running once.
            Assert.Equal(new[] { "EASY_BUSHES_01", "HARD_BOULDER_01", "EASY_BUSHES_01" }, passed.Ids.Take(3));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void J48_TheTrophyDebugViewListsEveryTrophyAndItsTogglesSetEarnedCollectedAndRevealed()
    {
        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            game.Flow.TriggerAction("GO_TO_TROPHY_MENU_DEBUG");
            game.Wait(3f);

            Assert.Equal("TROPHY_MENU_DEBUG", game.CurrentViewKey);
            Assert.Contains("m_Title: 1. First Ride", game.Screen());
            TrophyDebugBanner[] banners = UnityEngine.Object.FindObjectsOfType<TrophyDebugBanner>();
            Assert.Equal(14, banners.Length);

            // A uGUI toggle cannot be clicked in the stand-in: the banner hears what its toggle would send.
            Trophy firstRide = TrophyManager.Instance.GetEarnedTrophies(false).First(trophy => trophy.Id == "FIRST_RIDE");
            TrophyDebugBanner banner = banners.Single(b => b.transform.Find("m_Title").GetComponent<TextMesh>().text == "1. First Ride");
            // Collecting alone must switch earned and revealed on as well, both on the trophy and
            // on the banner's other two toggles.
            banner.ToggleIsCollected(true);
            Assert.True(firstRide.IsEarned && firstRide.IsRevealed && firstRide.IsCollected);
            Assert.True(Toggle(banner, "m_IsEarned").isOn && Toggle(banner, "m_IsRevealed").isOn);

            // Switching earned off must clear revealed and collected too, the reverse of the
            // previous step.
            banner.ToggleIsEarned(false);
            Assert.False(firstRide.IsEarned || firstRide.IsRevealed || firstRide.IsCollected);
            Assert.False(Toggle(banner, "m_IsCollected").isOn || Toggle(banner, "m_IsRevealed").isOn);
        }
    }

    [Fact]
    public void J49_ForceResetAtTheTreetopResetsEverythingItNamesAndRebuildsTheTree()
    {
        using (GameSession game = new GameSession())
        {
            SaveManager.Instance.HasCompletedNewFtux = true;
            SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
            foreach (Achievement achievement in eCharacterId.ALL.SelectMany(character => AchievementManager.Instance.GetAllAchievementsForCharacter(character)).Take(15))
            {
                achievement.IsCompleted = true;
            }
            EmberManager.Instance.SetTotalEmbers(500f);
            eCharacterId.CRIMSON.PurchaseCharacterWithEmbers();
            TrophyManager.Instance.GetEarnedTrophies(false).First().IsEarned = true;
            StableDataManager.Instance.BuyItem(eBrushId.RAINBOW.ToString(), ActivityScrollableObject.eActivity.BRUSH);
            game.Wait(4f);
            // Before the reset the first two branches are shown, so the later all-false check
            // proves the reset hid them.
            Assert.Equal(new[] { true, true, false, false, false }, Branches(game));

            Assert.Equal("pressed Force Reset EVERYTHING", Program.Press("Force Reset EVERYTHING"));

            Assert.Equal("TREETOP", game.CurrentViewKey);
            Assert.Equal(new[] { false, false, false, false, false }, Branches(game));
            Assert.False(SaveManager.Instance.HasCompletedNewFtux);
            Assert.Equal(0, AchievementManager.Instance.GetNbRewardsEarned());
            Assert.Equal(0, EmberManager.Instance.CurrentEmbers);
            Assert.False(SaveManager.Instance.Load("CRIMSON_PURCHASED_WITH_EMBERS", true));
            Assert.Empty(TrophyManager.Instance.GetEarnedTrophies(true));
            Assert.False(StableDataManager.Instance.IsPurchased(eBrushId.RAINBOW));
        }
    }

    [Fact]
    public void ItemsLockedByTheForceResetStayLockedInTheNextSession()
    {
        string save;

        using (GameSession game = GameSession.ReturningPlayerAtTheTreetop(4f))
        {
            save = game.DataPath;
            StableDataManager.Instance.BuyItem(eBrushId.RAINBOW.ToString(), ActivityScrollableObject.eActivity.BRUSH);
            // The brush is bought first so the lock has a purchase to undo. The second session
            // opens the same data path and must still see the brush locked.
            StableDataManager.Instance.LockAllItems();
        }

        using (GameSession game = new GameSession(save))
        {
            Assert.False(StableDataManager.Instance.IsPurchased(eBrushId.RAINBOW));
        }
    }

    [Fact]
    public void J51_WithNoHairDataFileEveryCharacterGetsAnEmptyHairTable()
    {
        using (GameSession game = new GameSession())
        {
            // Both the table filled by Initialize and a direct LoadImmediate call must come back
            // empty.
            CharacterHairManager.Instance.Initialize();

            Assert.Empty(CharacterHairManager.Instance.GetCharacterHairData("Lily"));
            Assert.Empty(CharacterHairManager.LoadImmediate("Lily"));
        }
    }

    private static Toggle Toggle(TrophyDebugBanner banner, string field)
    {
        // GetField gives null for a misspelt or renamed field, and GetValue on that null then
        // throws NullReferenceException rather than failing an assertion.
        return (Toggle)typeof(TrophyDebugBanner).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(banner);
    }

    private static bool[] Branches(GameSession game)
    {
        Transform treetop = ((TreetopView)game.Flow.CurrentView).TreetopController.transform;
        // Find gives null for a missing m_Branches child, which makes the lambda throw. activeSelf
        // reads each branch's own flag, whatever the state of its parents.
        return Enumerable.Range(0, 5).Select(i => treetop.Find("m_Branches" + i).gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// The ids of the segments the rider passes, as the ride tells them.
    /// </summary>
    private sealed class SegmentsPassed : IDisposable
    {
        public readonly List<string> Ids = new List<string>();

        public SegmentsPassed()
        {
            // Registration starts at construction and Unregister in Dispose ends it, so the using
            // block in J47 stops the list from growing once that test ends.
            GameEvents.Register(GameEvent.OnSegmentCompleted, this);
        }

        public void Dispose()
        {
            GameEvents.Unregister(GameEvent.OnSegmentCompleted, this);
        }

        private void OnSegmentCompleted(object sender, params object[] args)
        {
            // The first event argument is taken as the segment id and cast to string, which throws
            // InvalidCastException for any other type.
            Ids.Add((string)args[0]);
        }
    }
}
