/*
 * Plays rides in a running game session and checks their behaviour through assertions: path
 * laying, item rows, biome ends and portals, the armour intro, the start camera, voiceovers,
 * companions on side-scrolling stretches, weather and ride definition values. Most tests start
 * from ReturningPlayer, which marks the first ride as done, and then call OpenRide to pass from
 * the intro view into the game scene. Tests on a bare GameSession get the first-ride path instead.
 * RideEvents and ViewNotices record what the game reports while the test waits, and many
 * assertions read the static FrameUpdateVariables directly. Configure writes into the
 * configuration manager's private table, and the tests call it before the ride opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalriZa.Extensions;
using TelraTia.Extensions;
using UnityEngine;
using Xunit;

public class RideTests
{
    [Fact]
    public void J31_TheFirstRideOpensAndLaysSegmentsAheadAsTheRiderAdvances()
    {
        // Nested usings unwind in reverse, so RideEvents is disposed and unregistered before the
        // session it listens to is disposed.
        using (GameSession game = new GameSession())
        using (RideEvents events = new RideEvents())
        {
            // No OpenRide here: a new player is expected to reach the game scene alone within six
            // seconds of session time.
            game.Wait(6f);
            Assert.Equal("GAME_SCENE", game.CurrentViewKey);
            // IsFTUX holds because HasCompletedNewFtux was never set in this session.
            Assert.True(Ride(game).Player.Context.RideDefinition.IsFTUX);
            // Baselines taken before the wait; each check below compares against them.
            float riderDepth = FrameUpdateVariables.CenteredPosition.z;
            float pathEnd = PathEnd();
            int segmentsPassed = events.Segments.Count;

            game.Wait(5f);

            // Five seconds must move the rider more than 50 units in z, the path end more than 30
            // further, and leave the path end still over 50 ahead of the rider.
            Assert.True(FrameUpdateVariables.CenteredPosition.z - riderDepth > 50f, "the rider did not advance");
            Assert.True(PathEnd() - pathEnd > 30f, "the path was not laid further ahead");
            Assert.True(PathEnd() > FrameUpdateVariables.CenteredPosition.z + 50f);
            Assert.True(events.Segments.Count > segmentsPassed, "no segment was passed");
            // Every segment id reported as completed must resolve through SegmentManager, so no
            // event names an unknown segment.
            Assert.All(events.Segments, id => Assert.NotNull(SegmentManager.Instance.GetSegment(id)));
            // Checks every log line, including lines from before the wait.
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void ItemRowsFollowEachOtherAlongThePathWithoutASkippedRow()
    {
        using (GameSession game = ReturningPlayer())
        {
            // A null definition adds no parameter, so the ride view picks its own ride.
            OpenRide(game, null);
            List<Vector3> rows = new List<Vector3>();
            // The handler receives the position of each item row as it is reached; rows.Add
            // appends them in the order they fire.
            UnityEngine.Object.FindObjectOfType<PathGenerator>().OnItemGenerationPointReached += rows.Add;

            game.Wait(20f);

            // One row every PATH_ITEM_SEPARATION; a row at the end of the laid path may come closer.
            Assert.True(rows.Count > 50, rows.Count + " rows");
            // Zip pairs each row with the next one, giving n - 1 gaps for n rows. A single missing
            // row doubles one gap to two separations, which is above the 1.5 limit and fails.
            Assert.All(rows.Zip(rows.Skip(1), Vector3.Distance), gap => Assert.True(gap < 1.5f * PathGenerator.PATH_ITEM_SEPARATION, "a gap of " + gap + " between rows"));
        }
    }

    [Fact]
    public void J36_ThePortalAtTheEndOfTheBiomeLeadsIntoTheNextBiome()
    {
        using (GameSession game = ReturningPlayer())
        using (RideEvents events = new RideEvents())
        {
            // Shortens the first biome to 100 units so its end comes within the test's waits.
            Configure("DistanceToCoverPerBiome_EVERBLOOM_WOODS", 100.0);
            // The list names only FLOWER_FIELDS, yet the assertion below expects the ride to open
            // in EVERBLOOM_WOODS, with FLOWER_FIELDS coming next.
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), new List<eBiomeId> { eBiomeId.FLOWER_FIELDS }));
            Assert.Equal(eBiomeId.EVERBLOOM_WOODS, ride.Biome.Id);
            Assert.NotEmpty(ride.Biome.GetComponentsInChildren<PropBatchController>());

            // After nine seconds the end of the biome has started but the portal has not yet been
            // hit, and the time of day has moved away from sunrise.
            game.Wait(9f);
            Assert.Equal(new[] { "END_OF_BIOME" }, events.Biomes);
            Assert.NotEqual(DayCycleController.eTimeOfDay.SUNRISE, ride.Weather.TimeOfDay);

            game.Wait(7f);
            // The full order is end, then portal, then completion, and the completion event
            // carries the id of the biome that was left.
            Assert.Equal(new[] { "END_OF_BIOME", "PORTAL", "BIOME_COMPLETED EVERBLOOM_WOODS" }, events.Biomes);
            Assert.Equal(eBiomeId.FLOWER_FIELDS, ride.Biome.Id);
            Assert.Equal(eBiomeId.FLOWER_FIELDS, FrameUpdateVariables.CurrentBiomeId);
            // Exactly one Biome object remains, so the old biome is gone once the new one is in
            // place.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Biome>());
            Assert.NotEmpty(ride.Biome.GetComponentsInChildren<PropBatchController>());
            // The new biome's weather starts over: sunrise, fine weather, and its own list of
            // possible weathers.
            Assert.Equal(DayCycleController.eTimeOfDay.SUNRISE, ride.Weather.TimeOfDay);
            Assert.Equal(eWeatherId.FINE, ride.Weather.CurrentWeatherId);
            Assert.Equal(new[] { "FINE", "MIST", "LIGHT_RAIN" }, ride.Weather.PossibleWeather);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void AGentleDropIsAHillslideAndNotADropoff()
    {
        using (GameSession game = new GameSession())
        {
            // Single throws unless exactly one loaded segment has this id.
            Segment drop = SegmentManager.Instance.Segments.Single(segment => segment.SegmentId == "MEDIUM_DROP_01");

            Assert.True(drop.HasHillslides);
            Assert.False(drop.HasDropoffs);
        }
    }

    [Fact]
    public void AnArmouredRiderMeetsTheStartingSegmentsAgainInTheNextBiome()
    {
        using (GameSession game = ReturningPlayer())
        using (RideEvents events = new RideEvents())
        {
            // The same short first biome as the portal test, so the biome change comes early.
            Configure("DistanceToCoverPerBiome_EVERBLOOM_WOODS", 100.0);
            CharacterData armoured = new CharacterData(eCharacterId.LILY);
            // Armour changes how the ride opens, and this test checks that the segment order still
            // holds for it.
            armoured.SetArmorSet(eCharacterId.LILY, eArmourId.eEnhancement.PETAL);
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, armoured, new List<eBiomeId> { eBiomeId.FLOWER_FIELDS }));

            // Polls in 0.1 s steps for at most 200 steps, or 20 s of session time, and stops as
            // soon as the ride is in FLOWER_FIELDS.
            for (int i = 0; i < 200 && ride.Biome.Id != eBiomeId.FLOWER_FIELDS; i++)
            {
                game.Wait(0.1f);
            }
            Assert.Contains("BIOME_COMPLETED EVERBLOOM_WOODS", events.Biomes);
            Assert.Equal(eBiomeId.FLOWER_FIELDS, ride.Biome.Id);
            // Segments are recorded from the ride's start, so the first two are the first biome's
            // starting segments.
            Assert.Equal(new[] { "START_01", "START_02" }, events.Segments.Take(2));
            // Marks where the next biome's completed segments begin in the list.
            int passed = events.Segments.Count;

            game.Wait(10f);
            // The first two segments completed after the biome change must be the same starting
            // pair.
            Assert.Equal(new[] { "START_01", "START_02" }, events.Segments.Skip(passed).Take(2));
        }
    }

    [Fact]
    public void J37_TheIntroShowsTheArmourThenHandsOverToTheRide()
    {
        using (GameSession game = ReturningPlayer())
        {
            CharacterData armoured = new CharacterData(eCharacterId.LILY);
            armoured.SetArmorSet(eCharacterId.LILY, eArmourId.eEnhancement.PETAL);
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, armoured, null));
            // The observer is registered only once the ride is open, so it sees only notices sent
            // after that point.
            ViewNotices notices = new ViewNotices(ride);
            RideIntroContext intro = UnityEngine.Object.FindObjectOfType<RideIntroContext>();
            List<string> states = new List<string>();

            // Steps 1/30 s frames for at most 120 frames, or 4 s, and stops as soon as the
            // run-start notice arrives.
            for (int frame = 0; frame < 120 && !notices.Contains(GameSceneView.EVENT_RUN_START); frame++)
            {
                // Null states are skipped, and a state is added only when it differs from the last
                // one added. For example, frames reading SHOW, SHOW, null, PETAL record [SHOW,
                // PETAL].
                string state = intro.CurrentState == null ? null : intro.CurrentState.StateId;
                if (state != null && (states.Count == 0 || states[states.Count - 1] != state))
                {
                    states.Add(state);
                }
                game.Wait(1f / 30f);
            }

            Assert.Equal(new[] { "SHOW_BLACK_BARS", "PETAL_ENHANCEMENT", "HIDE_BLACK_BARS" }, states);
            Assert.True(notices.Contains(GameSceneView.EVENT_RUN_START));
            // Once the run starts, the intro has no state left and the HUD panel is visible.
            Assert.Null(intro.CurrentState);
            Assert.False(HudPanel(ride).IsHidden);
        }
    }

    [Fact]
    public void J37_WithLowEnergyTheBarsComeBackIntoViewAfterTheArmourIntro()
    {
        using (GameSession game = ReturningPlayer())
        {
            // Saves a near-empty appetite before the ride opens, which should trigger the
            // low-energy voiceover.
            SaveManager.Instance.Save("LILY_Appetite", 0.05f);
            CharacterData armoured = new CharacterData(eCharacterId.LILY);
            armoured.SetArmorSet(eCharacterId.LILY, eArmourId.eEnhancement.PETAL);
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, armoured, null));
            WidescreenBars bars = ride.GetComponentInChildren<WidescreenBars>();
            Transform topBar = bars.transform.Find("m_TopBar");
            // The top bar's height right after opening is taken as the height at which the intro
            // shows the bars.
            float shownHeight = topBar.position.y;
            // lowest starts at float.MaxValue and only drops once the bars have moved out and come
            // back in. If they never return, the InRange check below fails.
            float lowest = float.MaxValue;
            bool movedOut = false;

            // 300 frames at 1/30 s cover ten seconds of session time.
            for (int frame = 0; frame < 300; frame++)
            {
                game.Wait(1f / 30f);
                // The |= keeps movedOut true from the first frame the bars are out, even after
                // they move back in.
                movedOut |= !bars.IsMovedIn;
                if (movedOut && bars.IsMovedIn)
                {
                    lowest = Mathf.Min(lowest, topBar.position.y);
                }
            }

            Assert.Contains("Log: Voiceover: ENERGY_LOW_INGAME", game.Log);
            // Within a frame's step of the height at which the intro showed them.
            Assert.InRange(lowest, shownHeight, shownHeight + 0.1f);
        }
    }

    [Fact]
    public void J37_ASpotlessRiderStartsWithASpeedBurstThenTheCameraFollowsAsBefore()
    {
        using (GameSession game = ReturningPlayer())
        {
            foreach (eBodyPartId bodyPart in new[] { eBodyPartId.HEAD, eBodyPartId.BODY, eBodyPartId.LEGS })
            {
                StableDataManager.Instance.IncreaseCleanliness(eCharacterId.LILY, bodyPart, 1f);
            }
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null));
            ViewNotices notices = new ViewNotices(ride);
            RideCamera camera = ride.GetComponentInChildren<RideCamera>();

            // Straight after opening, speed already equals the maximum and the camera is in its
            // burst state.
            Assert.Equal(FrameUpdateVariables.MaxSpeed, FrameUpdateVariables.Speed);
            Assert.Equal((string)eCameraStateId.SPEED_BURST_STATE, camera.CurrentState.StateId);
            game.Wait(4f);
            // Four seconds in, the run-start notice has still not come, yet the HUD is already
            // shown.
            Assert.False(notices.Contains(GameSceneView.EVENT_RUN_START));
            Assert.False(HudPanel(ride).IsHidden);

            // After the burst the base camera follows the rider, as the show command tells.
            Assert.Equal((string)eCameraStateId.BASE_STATE, camera.CurrentState.StateId);
            // Over the next 1.5 s the camera must move more than 10 units forward and stay within
            // 15 units of the rider's z.
            float depth = camera.transform.position.z;
            game.Wait(1.5f);
            Assert.True(notices.Contains(GameSceneView.EVENT_RUN_START));
            Assert.True(camera.transform.position.z - depth > 10f);
            Assert.True(Mathf.Abs(camera.transform.position.z - FrameUpdateVariables.CenteredPosition.z) < 15f);
            // The screen dump must contain the camera's position, formatted by Vector3's ToString.
            Assert.Contains("camera at " + camera.transform.position, game.Screen());
        }
    }

    [Fact]
    public void J12_ARidePlaysItsCharactersBioAndItsFailedRunTheCharactersFailedLine()
    {
        using (GameSession game = ReturningPlayer())
        {
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.STAR_FLOWER, new CharacterData(eCharacterId.STAR_FLOWER), null));
            game.Wait(5f);
            // The character's bio voiceover is expected within five seconds of opening the ride.
            Assert.Contains("Log: Voiceover: STARFLOWER_BIO", game.Log);

            // Forces the failed-run state directly instead of playing until the run fails.
            ride.PlayerContext.SetCurrentState(ePlayerStateId.FAILEDRUN_STATE);
            // Polls for at most ten seconds of session time until the failed-run menu is the
            // current view.
            for (int i = 0; i < 100 && game.CurrentViewKey != "FAILED_RUN_MENU"; i++)
            {
                game.Wait(0.1f);
            }
            Assert.Contains("Log: Voiceover: NORMAL_MODE_FAILED_STARFLOWER", game.Log);
        }
    }

    [Fact]
    public void J38_CompanionsComeAlongsideOnASideScrollingStretchAndTakeOffAtItsEnd()
    {
        using (GameSession game = ReturningPlayer())
        {
            RideDefinition side = RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null);
            // Replaces the looping segments with the one side-scrolling segment, so a stretch
            // comes up during the ride.
            side.LoopingSegments = new List<Segment> { SegmentManager.Instance.GetSegment("SIDE_SCROLL_01") };
            OpenRide(game, side);
            ExtraGuardianController[] companions = UnityEngine.Object.FindObjectsOfType<ExtraGuardianController>();
            // Two companions exist from the start, both hidden.
            Assert.Equal(2, companions.Length);
            Assert.All(companions, companion => Assert.False(IsShown(companion)));

            // The stretch's side camera starts them far behind; they come alongside (MATCHING,
            // which plays the neigh) before its end.
            for (int frame = 0; frame < 150 && !FrameUpdateVariables.IsSideScrolling; frame++)
            {
                game.Wait(Program.FRAME);
            }
            // At the stretch's start each companion is more than 100 units behind the rider in z.
            Assert.All(companions, companion => Assert.True(FrameUpdateVariables.CenteredPosition.z - companion.transform.position.z > 100f));
            // alongside sums one Program.FRAME for each frame in which every companion is shown,
            // matching and within 3 units of the rider's z. The total is the time they spent level
            // during the stretch.
            float alongside = 0f;
            for (int frame = 0; frame < 150 && FrameUpdateVariables.IsSideScrolling; frame++)
            {
                game.Wait(Program.FRAME);
                bool level = companions.All(companion => IsShown(companion) && companion.IsInMatchingState && Mathf.Abs(companion.transform.position.z - FrameUpdateVariables.CenteredPosition.z) < 3f);
                alongside += level ? Program.FRAME : 0f;
            }
            // The loop must have ended because the stretch finished, not because it ran out of
            // frames.
            Assert.False(FrameUpdateVariables.IsSideScrolling);
            Assert.True(alongside > 0.5f, "alongside for " + alongside + " s of the stretch");

            // The companions' rider names must be two different characters, neither of them Lily,
            // and each still locked.
            string[] riders = companions.Select(companion => companion.GetComponentInChildren<InGameCharacterBehaviour>().name).ToArray();
            Assert.Equal(2, riders.Distinct().Count());
            Assert.DoesNotContain("LilyInGame", riders);
            Assert.All(riders, name => Assert.True(IsLocked(name), name + " is unlocked, while locked characters are left"));

            game.Wait(3f);
            // Three seconds after the stretch, both companions are hidden again.
            Assert.All(companions, companion => Assert.False(IsShown(companion)));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void CompanionsComeOnEverySecondSideScrollingStretch()
    {
        using (GameSession game = ReturningPlayer())
        {
            OpenRide(game, null);
            // Indexing [0] throws if the ride has no companion.
            ExtraGuardianController companion = UnityEngine.Object.FindObjectsOfType<ExtraGuardianController>()[0];

            // Sets the side-scrolling flag by hand: a first stretch of 0.5 s, a 3 s gap, then a
            // second stretch of 1 s. The companion is expected to stay hidden during the second
            // stretch.
            FrameUpdateVariables.IsSideScrolling = true;
            game.Wait(0.5f);
            FrameUpdateVariables.IsSideScrolling = false;
            game.Wait(3f);
            FrameUpdateVariables.IsSideScrolling = true;
            game.Wait(1f);

            Assert.False(IsShown(companion));
            // Puts the static flag back to false; OpenRide also resets it before each ride.
            FrameUpdateVariables.IsSideScrolling = false;
        }
    }

    [Fact]
    public void WeatherChangesWhenItsDurationIsOver()
    {
        using (GameSession game = ReturningPlayer())
        {
            // Changes the biome's weather table before the ride opens. FINE gets a duration range
            // of exactly 2 s, and STORM gets probability 1 for the next pick.
            Dictionary<string, WeatherFrequency> weathers = BiomeManager.Instance.GetBiomeData(eBiomeId.EVERBLOOM_WOODS).WeatherValues;
            weathers["FINE"].DurationRange = new Vector2(2f, 2f);
            weathers["STORM"].Probability.CurrentProbability = 1f;
            GameSceneView ride = OpenRide(game, null);
            Assert.Equal(eWeatherId.FINE, ride.Weather.CurrentWeatherId);
            Assert.IsType<FineWeatherEffect>(ride.Weather.CurrentWeather);

            // Six seconds is well past the 2 s fine spell, so the storm should already be running.
            game.Wait(6f);

            Assert.Equal(eWeatherId.STORM, ride.Weather.CurrentWeatherId);
            Assert.IsType<StormWeatherEffect>(ride.Weather.CurrentWeather);
            // Exactly one weather effect object exists, so the fine effect is removed once the
            // storm starts.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<WeatherEffect>());
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
        }
    }

    [Fact]
    public void TheFirstRideSkipsTheArmourIntro()
    {
        // A bare session has not completed the first ride, so the ride opens as the first ride.
        using (GameSession game = new GameSession())
        {
            CharacterData armoured = new CharacterData(eCharacterId.LILY);
            armoured.SetArmorSet(eCharacterId.LILY, eArmourId.eEnhancement.PETAL);
            GameSceneView ride = OpenRide(game, RideDefinition.CreateRide(eCharacterId.LILY, armoured, null));

            Assert.True(ride.Player.Context.RideDefinition.IsFTUX);
            // With armour on a first ride, the intro has no state and the HUD is shown
            // immediately.
            Assert.Null(UnityEngine.Object.FindObjectOfType<RideIntroContext>().CurrentState);
            Assert.False(HudPanel(ride).IsHidden);
        }
    }

    [Fact]
    public void RideGoesFromTheIntroBiomeToTheCharactersStartingBiome()
    {
        using (GameSession game = new GameSession())
        {
            RideDefinition ride = RideDefinition.CreateRide(eCharacterId.ROSE, new CharacterData(eCharacterId.ROSE), null);

            // A fresh session's ROSE ride shows the intro biome and visits all five biomes in this
            // order.
            Assert.True(ride.ShowIntroBiome);
            Assert.Equal(new[] { eBiomeId.FLOWER_FIELDS, eBiomeId.TUNDRA_FOREST, eBiomeId.DESERT, eBiomeId.JUNGLE, eBiomeId.EVERBLOOM_WOODS }, ride.BiomeEncounterOrder);
        }
    }

    [Fact]
    public void PetalGoalIsTheFirstRideGoalThenFollowsTheRewardsEarned()
    {
        using (GameSession game = new GameSession())
        {
            // Before the first ride is completed the goal is 100; once the flag is set, a new
            // definition's goal is 150 and the ride is not endless.
            Assert.Equal(100, RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null).PetalGoal);

            SaveManager.Instance.HasCompletedNewFtux = true;
            RideDefinition ride = RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null);

            Assert.Equal(150, ride.PetalGoal);
            Assert.False(ride.IsEndless);
        }
    }

    /// <summary>
    /// A new session of a player who has had the first ride.
    /// </summary>
    private static GameSession ReturningPlayer()
    {
        GameSession game = new GameSession();
        // The flag is set on the new session's save, after construction and before any ride opens.
        SaveManager.Instance.HasCompletedNewFtux = true;
        return game;
    }

    /// <summary>
    /// The player leaves the intro for the ride, the given one or the view's own choice.
    /// </summary>
    private static GameSceneView OpenRide(GameSession game, RideDefinition ride)
    {
        // A new process starts without the ride values a previous session's ride left behind.
        FrameUpdateVariables.Clear();
        // Companion tests set this static flag by hand, so it is reset to false before each ride
        // opens.
        FrameUpdateVariables.IsSideScrolling = false;
        // Polls in 0.1 s steps, with no step limit, until the intro is the current view.
        while (game.CurrentViewKey != "INTRO")
        {
            game.Wait(0.1f);
        }

        // An empty dictionary, rather than null, is passed when no ride is given.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (ride != null)
        {
            parameters.Add(GameSceneView.PARAM_KEY_RIDE_DEFINITION, ride);
        }

        game.Flow.TriggerAction("GO_TO_GAME_SCENE", parameters);
        while (game.CurrentViewKey != "GAME_SCENE")
        {
            game.Wait(0.1f);
        }

        game.Wait(0.1f);
        return Ride(game);
    }

    private static GameSceneView Ride(GameSession game)
    {
        // The cast throws InvalidCastException if the current view is not the ride view.
        return (GameSceneView)game.Flow.CurrentView;
    }

    private static float PathEnd()
    {
        // Reads the z of the last laid path point, the farthest point the path reaches.
        return FrameUpdateVariables.PathPoints[FrameUpdateVariables.PathPoints.Count - 1].z;
    }

    /// <summary>
    /// The panel of the petal meter, which the HUD shows once the intro is over.
    /// </summary>
    private static UIPanel HudPanel(GameSceneView ride)
    {
        // Transform.Find returns null for a missing path, and the following GetComponent call then
        // throws.
        return ride.transform.Find("HUD/PetalMeter/m_RideIntroUI/m_Panel").GetComponent<UIPanel>();
    }

    private static bool IsShown(ExtraGuardianController companion)
    {
        // activeSelf reads only the Root object's own flag, not whether its parents are active.
        return companion.GetComponentInChildren<InGameCharacterBehaviour>().transform.Find("Root").gameObject.activeSelf;
    }

    private static bool IsLocked(string inGameName)
    {
        // Matches the in-game object name against each character id turned into its asset name
        // plus "InGame". First throws if no character matches.
        return eCharacterId.ALL.First(id => id.ToString().EnumToAssetName() + "InGame" == inGameName).IsItemLocked();
    }

    /// <summary>
    /// Sets a configuration value, as the remote configuration would.
    /// </summary>
    private static void Configure(string key, object value)
    {
        // Reads the private instance field m_Values of the configuration singleton through
        // reflection. The assignment below adds the key or replaces its value.
        Hashtable values = (Hashtable)typeof(ConfigurationManager).GetField("m_Values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConfigurationManager.Instance);
        values[key] = value;
    }

    /// <summary>
    /// The segment and biome events of the ride, as the game fires them.
    /// </summary>
    private sealed class RideEvents : IDisposable
    {
        /// <summary>
        /// Each event in this list has a private handler of the same name below, and the
        /// constructor and Dispose both walk this list.
        /// </summary>
        private static readonly GameEvent[] EVENTS = { GameEvent.OnSegmentCompleted, GameEvent.OnEndOfBiomeInitiated, GameEvent.OnBiomeCompleted, GameEvent.OnPortalCollision };

        /// <summary>
        /// Segment ids in completion order, across all biomes of the ride.
        /// </summary>
        public readonly List<string> Segments = new List<string>();
        /// <summary>
        /// Markers in firing order, such as END_OF_BIOME, PORTAL, then BIOME_COMPLETED followed by
        /// the biome id.
        /// </summary>
        public readonly List<string> Biomes = new List<string>();

        public RideEvents()
        {
            foreach (GameEvent gameEvent in EVENTS)
            {
                GameEvents.Register(gameEvent, this);
            }
        }

        public void Dispose()
        {
            foreach (GameEvent gameEvent in EVENTS)
            {
                GameEvents.Unregister(gameEvent, this);
            }
        }

        private void OnSegmentCompleted(object sender, params object[] args)
        {
            // The first argument is cast to string as the completed segment's id.
            Segments.Add((string)args[0]);
        }

        private void OnEndOfBiomeInitiated(object sender, params object[] args)
        {
            Biomes.Add("END_OF_BIOME");
        }

        private void OnBiomeCompleted(object sender, params object[] args)
        {
            // The first argument is the completed biome, appended through its string form, e.g.
            // "BIOME_COMPLETED EVERBLOOM_WOODS".
            Biomes.Add("BIOME_COMPLETED " + args[0]);
        }

        private void OnPortalCollision(object sender, params object[] args)
        {
            Biomes.Add("PORTAL");
        }
    }

    /// <summary>
    /// The event keys the ride view tells its observers (the voiceover handlers).
    /// </summary>
    private sealed class ViewNotices : IObserver
    {
        /// <summary>
        /// Keys are kept in arrival order, and duplicates are kept too.
        /// </summary>
        private readonly List<string> m_Keys = new List<string>();

        public ViewNotices(GameSceneView ride)
        {
            ride.RegisterObserver(this);
        }

        public bool Contains(string key)
        {
            return m_Keys.Contains(key);
        }

        public void OnNotify(ISubject subject, object args)
        {
            // Notices whose argument is not a string-keyed dictionary are ignored. For a
            // dictionary, a missing event key throws KeyNotFoundException.
            Dictionary<string, object> parameters = args as Dictionary<string, object>;
            if (parameters != null)
            {
                m_Keys.Add((string)parameters[VoiceoverEventHandler.PARAMETER_EVENT_KEY]);
            }
        }
    }
}
