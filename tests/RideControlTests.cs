/*
 * Drives whole rides in a GameSession and checks what the rider, the HUD, the sound log and the
 * event counts show afterwards. Most tests start a returning player, build Lily's looping ride
 * from named segments with Ride, and open it from the intro with OpenRide. The first-ride tests
 * instead let a fresh session run on into its lesson ride. Time moves forward through game.Wait,
 * WaitFor, IsHeld and PressBack, so each assertion reads the state after a set amount of simulated
 * play. FrameUpdateVariables and the manager instances are reached statically, so OpenRide resets
 * the former before each ride and Configure writes straight into the shared configuration table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class RideControlTests
{
    [Fact]
    public void J32_SwipeLeftChangesLaneAndSwipeUpJumps()
    {
        using (GameSession game = ReturningPlayer())
        {
            PlayerController rider = OpenRide(game, Ride("START_02")).Player;
            game.Wait(1f);

            Touches.Swipe("left");
            game.Wait(0.5f);
            // A left swipe from the middle lane moves exactly one lane: the offset goes from 0 to
            // −LaneWidth within half a second. The anchor's x follows it to two decimal places.
            Assert.Equal(-FrameUpdateVariables.LaneWidth, rider.LanePositionOffset);
            Assert.Equal(-FrameUpdateVariables.LaneWidth, rider.MovementAnchor.localPosition.x, 2);

            Touches.Swipe("up");
            game.Wait(0.2f);
            // 0.2 s after the up swipe the rider is mid-jump and more than one unit above the
            // ground; 1.2 s after it, the jump has landed.
            Assert.True(rider.IsJumping);
            Assert.True(rider.CurrentHeightAboveGround > 1f);

            game.Wait(1f);
            Assert.False(rider.IsJumping);
            // IsFault runs over every log line of the session, not just those since the swipes.
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void J13_ARideAsksForItsGallopJumpLaneChangePetalAndAmbienceSounds()
    {
        using (GameSession game = ReturningPlayer())
        {
            OpenRide(game, Ride("START_02", "START_01"));
            game.Wait(1f);

            Touches.Swipe("left");
            game.Wait(0.5f);
            Touches.Swipe("up");
            game.Wait(8f);

            // One-shot sounds are matched whole, the gallop and ambience loops only by prefix, and
            // either the day or the night ambience is accepted.
            IList<string> sounds = AudioManager.Instance.PlayLog;
            Assert.Contains("SFX LaneChange", sounds);
            Assert.Contains("SFX Jump", sounds);
            Assert.Contains("SFX Landing", sounds);
            Assert.Contains("SFX PetalCollect", sounds);
            Assert.Contains(sounds, sound => sound.StartsWith("LOOP Gallop"));
            Assert.Contains(sounds, sound => sound.StartsWith("LOOP DayAmbience") || sound.StartsWith("LOOP NightAmbience"));
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void J33_RidingIntoPetalsEmbersAndHeartsCountsThem()
    {
        using (GameSession game = ReturningPlayer())
        using (Events events = new Events(GameEvent.OnObstacleHit))
        {
            GameSceneView ride = OpenRide(game, Ride("START_02", "START_01", "HARD_ROCKS_01"));
            // Set before any riding, so the heart the comment below expects is there when the
            // rider reaches it.
            UnityEngine.Object.FindObjectOfType<HeartGenerator>().IsAlwaysSpawningHearts = true;

            // The middle lane: six petals, one ember, a rock, then a heart.
            game.Wait(11f);

            // Petal, ember and hit counts are lower bounds, since the segments loop. Health is
            // exact: 3 to start, minus 1 for the rock, plus 1 for the heart gives 3, matching a
            // heart counter of 1 for Lily in this run.
            Assert.True(PetalUI(ride).PetalsCollected >= 6);
            Assert.True(EmberUI(ride).EmberCount >= 1);
            Assert.True(events.Count(GameEvent.OnObstacleHit) >= 1);
            Assert.Equal(3, ride.PlayerContext.PlayerHealth);
            Assert.Equal(1, TrophySystem.GameStatistics.Instance.Collectibles_Run[TrophySystem.eCollectibleId.HEART][eCharacterId.LILY].Counter);
            // The HUD texts must show the same numbers the controllers hold, read from the screen
            // dump at the same moment.
            Assert.Contains("m_PetalText: " + PetalUI(ride).PetalsCollected, game.Screen());
            Assert.Contains("m_CounterText: " + EmberUI(ride).EmberCount, game.Screen());
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void APetalArmourPieceMakesEachSinglePetalCountOneAndAHalf()
    {
        using (GameSession game = ReturningPlayer())
        {
            // The armour piece is selected before OpenRide, so the ride starts with it.
            StableDataManager.Instance.SelectItem("LILY_PETAL_HEAD", ActivityScrollableObject.eActivity.ARMOR, eCharacterId.LILY);
            GameSceneView ride = OpenRide(game, Ride("START_02"));

            // The middle lane: six single petals.
            game.Wait(5f);

            // Six pickup sounds but nine petals: each single petal counts 1.5, and 6 × 1.5 = 9,
            // which the petal text shows too.
            Assert.Equal(6, AudioManager.Instance.PlayLog.Count(sound => sound == "SFX PetalCollect"));
            Assert.Equal(9, PetalUI(ride).PetalsCollected);
            Assert.Contains("m_PetalText: 9", game.Screen());
        }
    }

    [Fact]
    public void J34_AHitCostsAHeartAndAJumpOverCounts()
    {
        using (GameSession game = ReturningPlayer())
        using (Events events = new Events(GameEvent.OnObstacleHit, GameEvent.OnObstacleJumped))
        {
            // Riding on without input hits the first rock of EASY_ROCKS_01, and health drops from
            // 3 to 2.
            GameSceneView ride = OpenRide(game, Ride("EASY_ROCKS_01"));

            WaitFor(game, () => events.Count(GameEvent.OnObstacleHit) == 1, 6f);
            Assert.Equal(2, ride.PlayerContext.PlayerHealth);

            // The next rock in the rider's lane is jumped.
            WaitFor(game, () => RockAhead(5.5f, 7f), 6f);
            // The swipe is timed by RockAhead: once the next rock in the rider's lane is between
            // 5.5 and 7 units ahead, the test expects a jump started now to clear it. The jumped
            // event fires and the hit count stays at 1.
            Touches.Swipe("up");
            WaitFor(game, () => events.Count(GameEvent.OnObstacleJumped) == 1, 4f);
            Assert.Equal(1, events.Count(GameEvent.OnObstacleHit));
            Assert.Equal(2, ride.PlayerContext.PlayerHealth);
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void J35_APowerupItemOfAnOpeningSegmentStartsTheShieldWhichBreaksTheRockAhead()
    {
        using (GameSession game = ReturningPlayer())
        using (Events events = new Events(GameEvent.OnObstacleHit, GameEvent.OnObstacleDestroyed))
        {
            // Both values go into the shared configuration before the ride opens: a 2 s shield,
            // and a spawn probability of 1.0 for the opening segment's powerup item.
            Configure("ShieldDuration", 2.0);
            Configure("MinPowerupItemSpawnProbability", 1.0);
            GameSceneView ride = OpenRide(game, Ride("EASY_ROCKS_01"));
            TimeBasedPowerupContext powerup = ride.PlayerContext.PowerupContext;
            Assert.Equal(eBiomeId.EVERBLOOM_WOODS, ride.Biome.Id);
            Assert.IsType<PowerupShieldContext>(powerup);

            // The powerup item lies in the left lane, a little before a rock.
            Touches.Swipe("left");
            // Moving to the left lane picks up the item and starts the powerup; 0.6 s after it
            // turns active it is in its loop state.
            WaitFor(game, () => ride.PlayerContext.IsPowerupActive, 6f);
            game.Wait(0.6f);
            Assert.Equal((string)ePowerupStateId.LOOP_STATE, powerup.CurrentState.StateId);

            // The shield breaks the rock instead of being hit by it: one destroyed event and no
            // hit.
            WaitFor(game, () => events.Count(GameEvent.OnObstacleDestroyed) == 1, 2f);
            Assert.Equal(0, events.Count(GameEvent.OnObstacleHit));

            // 2.5 s more takes the run past the 2.0 s ShieldDuration, after which the powerup is
            // inactive and has no current state.
            game.Wait(2.5f);
            Assert.False(ride.PlayerContext.IsPowerupActive);
            Assert.Null(powerup.CurrentState);
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void J39_TheFirstRideHoldsAtEachLessonUntilTheTaughtSwipe()
    {
        // Without ReturningPlayer the session has not completed the first ride, so the intro goes
        // on into the lesson ride with no OpenRide.
        using (GameSession game = new GameSession())
        {
            WaitFor(game, () => game.CurrentViewKey == "GAME_SCENE", 8f);
            GameSceneView ride = (GameSceneView)game.Flow.CurrentView;
            game.Wait(2f);

            // A tree stands in the middle lane: left alone, or swiped up at, the ride holds there.
            WaitFor(game, () => IsHeld(game), 16f);
            // This is the held depth that the later checks compare against exactly.
            float depth = FrameUpdateVariables.CenteredPosition.z;
            game.Wait(20f);
            Touches.Swipe("up");
            game.Wait(1f);
            // 20 s idle and an up swipe move nothing: the same depth, no jump, still the middle
            // lane.
            Assert.Equal(depth, FrameUpdateVariables.CenteredPosition.z);
            Assert.False(ride.Player.IsJumping);
            Assert.Equal(0f, ride.Player.LanePositionOffset);

            // A swipe to the side gets past it.
            Touches.Swipe("left");
            game.Wait(1f);
            Assert.Equal(-FrameUpdateVariables.LaneWidth, ride.Player.LanePositionOffset);
            // Once past the lesson the ride moves on, more than 5 units beyond the held depth one
            // second later.
            Assert.True(FrameUpdateVariables.CenteredPosition.z - depth > 5f);

            // Then a log across the lanes, held until the jump.
            WaitFor(game, () => IsHeld(game), 6f);
            // At the log the jump is the taught move, so no heart is lost: health stays 3 and no
            // HEART_LOST line appears.
            Touches.Swipe("up");
            game.Wait(0.2f);
            Assert.True(ride.Player.IsJumping);
            game.Wait(2f);
            Assert.Equal(3, ride.PlayerContext.PlayerHealth);
            Assert.DoesNotContain(game.Log, line => line.Contains("HEART_LOST"));
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void APauseAtALessonResumesIntoTheHeldRide()
    {
        using (GameSession game = new GameSession())
        {
            WaitFor(game, () => game.CurrentViewKey == "GAME_SCENE", 8f);
            game.Wait(2f);
            WaitFor(game, () => IsHeld(game), 16f);
            float depth = FrameUpdateVariables.CenteredPosition.z;

            // Pausing and resuming at the lesson must not release the hold. After 10 s the ride
            // has moved less than 1 unit and no heart is lost.
            PressBack();
            game.Tap("ResumeButton");
            game.Wait(10f);

            Assert.True(FrameUpdateVariables.CenteredPosition.z - depth < 1f);
            Assert.DoesNotContain(game.Log, line => line.Contains("HEART_LOST"));
        }
    }

    [Fact]
    public void J40_PauseOpensThePauseMenuAndResumeContinues()
    {
        using (GameSession game = ReturningPlayer())
        {
            GameSceneView ride = OpenRide(game, Ride("START_02"));
            game.Wait(1f);

            // PressBack runs one frame itself, so the pause menu is already current without a
            // wait.
            PressBack();
            Assert.Equal("PAUSE_MENU", game.CurrentViewKey);
            Assert.True(PauseManager.Instance.IsPaused);
            float depth = FrameUpdateVariables.CenteredPosition.z;
            game.Wait(1f);
            // While paused, the depth stays exactly the same over a whole second.
            Assert.Equal(depth, FrameUpdateVariables.CenteredPosition.z);

            game.Tap("ResumeButton");
            game.Wait(0.2f);
            Assert.Equal("GAME_SCENE", game.CurrentViewKey);
            // Resume returns to the game scene, but a countdown from 3 runs first, during which
            // PauseManager still reports paused. After 3 s it has ended and the depth grows again.
            Assert.Contains("m_CountdownNumber: 3", game.Screen());
            Assert.True(PauseManager.Instance.IsPaused);

            game.Wait(3f);
            Assert.False(PauseManager.Instance.IsPaused);
            depth = FrameUpdateVariables.CenteredPosition.z;
            game.Wait(0.5f);
            Assert.True(FrameUpdateVariables.CenteredPosition.z > depth);
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void J41_WithNoHeartsLeftInsertCoinsOpensAndPayingContinues()
    {
        using (GameSession game = ReturningPlayer())
        {
            // 100 embers is exactly the price of one continue here: paying leaves 0, and
            // TooFewEmbersBuyNoContinue shows that 99 is not enough.
            EmberManager.Instance.SetTotalEmbers(100);
            GameSceneView ride = OpenLosingRide(game);

            // Right after the tap the embers are spent and health is back to 3.
            game.Tap("m_EmberButton");
            Assert.Equal(0, EmberManager.Instance.CurrentEmbers);
            Assert.Equal(3, ride.PlayerContext.PlayerHealth);

            WaitFor(game, () => game.CurrentViewKey == "GAME_SCENE", 3f);
            // After the continue the ride passes through PlayerAccelerationState, and half a
            // second later it has speed and takes input again.
            WaitFor(game, () => ride.PlayerContext.CurrentState is PlayerAccelerationState, 5f);
            game.Wait(0.5f);
            Assert.True(FrameUpdateVariables.Speed > 0f);
            Assert.False(ride.Player.InputDisabled);

            // One back press in the continued ride pauses it once.
            PressBack();
            game.Wait(0.5f);
            Assert.Equal("PAUSE_MENU", game.CurrentViewKey);
            // Assert.Single checks that the one back press leads to exactly one transition into
            // the pause menu.
            Assert.Single(game.Log, line => line.EndsWith("--GO_TO_PAUSE_MENU--> PAUSE_MENU"));
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void TooFewEmbersBuyNoContinue()
    {
        using (GameSession game = ReturningPlayer())
        {
            EmberManager.Instance.SetTotalEmbers(99);
            GameSceneView ride = OpenLosingRide(game);

            // With 99 embers the tap changes nothing: the popup stays, embers stay 99, health
            // stays 0.
            game.Tap("m_EmberButton");
            game.Wait(0.5f);

            Assert.Equal("INSERT_COINS", game.CurrentViewKey);
            Assert.Equal(99, EmberManager.Instance.CurrentEmbers);
            Assert.Equal(0, ride.PlayerContext.PlayerHealth);
        }
    }

    [Fact]
    public void TheContinueTimeRunningOutFailsTheRun()
    {
        using (GameSession game = ReturningPlayer())
        {
            // An InsertCoinsTime of 1.0 lets the popup run out after 1 s, and 1.5 s leaves room
            // for the run to have failed.
            Configure("InsertCoinsTime", 1.0);
            GameSceneView ride = OpenLosingRide(game);

            game.Wait(1.5f);

            Assert.NotEqual("INSERT_COINS", game.CurrentViewKey);
            // Either the failed-run or the game-over state is accepted, and input stays off in
            // both.
            Assert.True(ride.PlayerContext.CurrentState is PlayerFailedRunState || ride.PlayerContext.CurrentState is PlayerGameOverState);
            Assert.True(ride.Player.InputDisabled);
        }
    }

    [Fact]
    public void LosingAllHeartsAgainAfterAContinueFailsTheRunAtOnceAndBackOpensNoPauseMenu()
    {
        using (GameSession game = ReturningPlayer())
        {
            EmberManager.Instance.SetTotalEmbers(100);
            GameSceneView ride = OpenLosingRide(game);
            game.Tap("m_EmberButton");
            // After paying, the rider keeps riding into the same looping logs until health reaches
            // 0 again, within 20 s.
            WaitFor(game, () => ride.PlayerContext.CurrentState is PlayerAccelerationState, 8f);

            WaitFor(game, () => ride.PlayerContext.PlayerHealth == 0, 20f);
            game.Wait(0.1f);

            // A second loss fails the run at once, while the rider still has speed.
            Assert.True(ride.PlayerContext.CurrentState is PlayerFailedRunState);
            Assert.True(FrameUpdateVariables.Speed > 0f);

            // A back press while the failed run slows down opens no pause menu.
            PressBack();
            game.Wait(2f);
            // Only one GO_TO_INSERT_COINS transition is in the log, the one from the first loss,
            // and after 2 s the failed-run menu is current.
            Assert.Single(game.Log, line => line.EndsWith("--GO_TO_INSERT_COINS--> INSERT_COINS"));
            Assert.Equal("FAILED_RUN_MENU", game.CurrentViewKey);
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_PAUSE_MENU"));
            Assert.DoesNotContain(game.Log, IsFault);
        }
    }

    [Fact]
    public void TheShieldBreaksObstaclesInsteadOfCostingHearts()
    {
        using (GameSession game = ReturningPlayer())
        using (Events events = new Events(GameEvent.OnObstacleHit, GameEvent.OnObstacleDestroyed))
        {
            GameSceneView ride = OpenRide(game, Ride("MEDIUM_LOG_01"));
            game.Wait(0.5f);
            // StartPowerup is called directly, so the shield runs with no powerup item picked up;
            // health staying 3 shows the log was broken and not hit.
            ride.PlayerContext.PowerupContext.StartPowerup();

            WaitFor(game, () => events.Count(GameEvent.OnObstacleDestroyed) == 1, 4f);

            Assert.Equal(0, events.Count(GameEvent.OnObstacleHit));
            Assert.Equal(3, ride.PlayerContext.PlayerHealth);
        }
    }

    [Fact]
    public void ASideScrollingStretchKeepsTheRiderInItsLaneUntilItEnds()
    {
        using (GameSession game = ReturningPlayer())
        using (Events events = new Events(GameEvent.OnObstacleJumped))
        {
            GameSceneView ride = OpenRide(game, Ride("SIDE_SCROLL_01"));

            // A lane swipe while IsSideScrolling is set leaves the rider in the middle lane; after
            // the stretch ends, the same swipe moves it one lane left.
            WaitFor(game, () => FrameUpdateVariables.IsSideScrolling, 4f);
            Touches.Swipe("left");
            game.Wait(0.5f);
            Assert.Equal(0f, ride.Player.LanePositionOffset);

            WaitFor(game, () => !FrameUpdateVariables.IsSideScrolling, 6f);
            Touches.Swipe("left");
            game.Wait(0.5f);
            Assert.Equal(-FrameUpdateVariables.LaneWidth, ride.Player.LanePositionOffset);

            // Its start and end triggers, passed behind the rider, are not jumped obstacles.
            game.Wait(2f);
            Assert.Equal(0, events.Count(GameEvent.OnObstacleJumped));
        }
    }

    /// <summary>
    /// A new session of a player who has had the first ride.
    /// </summary>
    private static GameSession ReturningPlayer()
    {
        GameSession game = new GameSession();
        // The flag is set on a session that is already running, before its intro picks between the
        // first ride and the treetop, as the start tests check.
        SaveManager.Instance.HasCompletedNewFtux = true;
        return game;
    }

    /// <summary>
    /// Lily's ride over the given segments, again and again.
    /// </summary>
    private static RideDefinition Ride(params string[] segmentIds)
    {
        RideDefinition ride = RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null);
        // LoopingSegments is replaced by the given segments in the given order, so the first id is
        // the first stretch the rider meets.
        ride.LoopingSegments = segmentIds.Select(id => SegmentManager.Instance.GetSegment(id)).ToList();
        return ride;
    }

    /// <summary>
    /// The player leaves the intro for the given ride.
    /// </summary>
    private static GameSceneView OpenRide(GameSession game, RideDefinition ride)
    {
        // A new process starts without the ride values a previous session's ride left behind.
        FrameUpdateVariables.Clear();
        FrameUpdateVariables.IsSideScrolling = false;
        // Up to 10 s covers the start of the session before it reaches INTRO, the view from which
        // the ride is opened.
        WaitFor(game, () => game.CurrentViewKey == "INTRO", 10f);

        game.Flow.TriggerAction("GO_TO_GAME_SCENE", new Dictionary<string, object> { { GameSceneView.PARAM_KEY_RIDE_DEFINITION, ride } });
        WaitFor(game, () => game.CurrentViewKey == "GAME_SCENE", 10f);
        // A tenth of a second of play lets the new scene start before the view is cast and
        // returned as a GameSceneView.
        game.Wait(0.1f);
        return (GameSceneView)game.Flow.CurrentView;
    }

    /// <summary>
    /// A ride into logs across the lanes, up to the insert coins popup.
    /// </summary>
    private static GameSceneView OpenLosingRide(GameSession game)
    {
        // With MEDIUM_LOG_01 looping and no input, three hits take health from 3 to 0 and open
        // INSERT_COINS within 20 s.
        GameSceneView ride = OpenRide(game, Ride("MEDIUM_LOG_01"));
        WaitFor(game, () => game.CurrentViewKey == "INSERT_COINS", 20f);
        Assert.Equal(0, ride.PlayerContext.PlayerHealth);
        return ride;
    }

    /// <summary>
    /// Checks the condition before each frame and returns as soon as it holds, so a condition
    /// already true costs no time. Each unmet check advances one Program.FRAME and counts it
    /// against the limit, failing once the counted time reaches the given seconds. A condition that
    /// itself waits, like IsHeld, makes each check cost two frames while only one is counted.
    /// </summary>
    private static void WaitFor(GameSession game, Func<bool> condition, float seconds)
    {
        for (float waited = 0f; !condition(); waited += Program.FRAME)
        {
            Assert.True(waited < seconds, "not within " + seconds + " s");
            game.Wait(Program.FRAME);
        }
    }

    /// <summary>
    /// Whether the ride stands still over a frame.
    /// </summary>
    private static bool IsHeld(GameSession game)
    {
        // The depth is compared exactly, so any movement at all in that frame counts as not held;
        // each call advances the game by one frame.
        float depth = FrameUpdateVariables.CenteredPosition.z;
        game.Wait(Program.FRAME);
        return FrameUpdateVariables.CenteredPosition.z == depth;
    }

    private static void PressBack()
    {
        // Escape is the back key here; Player.Frame runs one frame so the press is handled before
        // the caller's next step, without going through game.Wait.
        Keys.Press(KeyCode.Escape);
        Player.Frame(Program.FRAME);
    }

    /// <summary>
    /// A rock in the rider's lane, ahead of it within the given distances.
    /// </summary>
    private static bool RockAhead(float from, float to)
    {
        // The generator and the rider are looked up in the scene on each call, so no references
        // from the ride are needed.
        ObstacleGenerator obstacles = UnityEngine.Object.FindObjectOfType<ObstacleGenerator>();
        PlayerController rider = UnityEngine.Object.FindObjectOfType<PlayerController>();
        List<PathItem> rocks;

        // No rock in use yet means no rock ahead.
        if (!obstacles.ItemsInUse.TryGetValue("Rock", out rocks))
        {
            return false;
        }

        // A rock counts if its collider is on, its lane is within 0.1 of the rider's offset, and
        // it lies strictly between from and to units ahead in z. With 5.5 and 7, a rock 6 units
        // ahead counts, and one exactly 5.5 ahead does not.
        return rocks.Any(rock => rock.IsColliderEnabled && Mathf.Abs(rock.LaneOffset - rider.LanePositionOffset) < 0.1f
                                 && rock.transform.position.z - FrameUpdateVariables.CenteredPosition.z > from
                                 && rock.transform.position.z - FrameUpdateVariables.CenteredPosition.z < to);
    }

    private static PetalUIController PetalUI(GameSceneView ride)
    {
        return ride.GetComponentInChildren<PetalUIController>();
    }

    private static InGameEmberUI EmberUI(GameSceneView ride)
    {
        return ride.GetComponentInChildren<InGameEmberUI>();
    }

    private static bool IsFault(string line)
    {
        // Matches at the start of a line only, so a line that mentions an error further in does
        // not count.
        return line.StartsWith("Exception") || line.StartsWith("Error");
    }

    /// <summary>
    /// Sets a configuration value, as the remote configuration would.
    /// </summary>
    private static void Configure(string key, object value)
    {
        // Reaches the private m_Values table of the ConfigurationManager instance by reflection
        // and overwrites the key in place. The callers pass doubles and call this before opening
        // the ride whose code reads the value.
        Hashtable values = (Hashtable)typeof(ConfigurationManager).GetField("m_Values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConfigurationManager.Instance);
        values[key] = value;
    }

    /// <summary>
    /// Counts the game events fired while it lasts.
    /// </summary>
    private sealed class Events : IDisposable
    {
        /// <summary>
        /// The events this instance registered for; Dispose unregisters the same list.
        /// </summary>
        private readonly GameEvent[] m_Events;
        /// <summary>
        /// One entry per firing, in order; Count filters it, and it stays readable after Dispose.
        /// </summary>
        private readonly List<GameEvent> m_Fired = new List<GameEvent>();

        public Events(params GameEvent[] gameEvents)
        {
            m_Events = gameEvents;

            foreach (GameEvent gameEvent in m_Events)
            {
                // Only the three handlers below add to m_Fired, so an event with no handler here
                // always counts zero.
                GameEvents.Register(gameEvent, this);
            }
        }

        public int Count(GameEvent gameEvent)
        {
            return m_Fired.Count(fired => fired == gameEvent);
        }

        public void Dispose()
        {
            foreach (GameEvent gameEvent in m_Events)
            {
                GameEvents.Unregister(gameEvent, this);
            }
        }

        private void OnObstacleHit(object sender, params object[] args)
        {
            m_Fired.Add(GameEvent.OnObstacleHit);
        }

        private void OnObstacleJumped(object sender, params object[] args)
        {
            m_Fired.Add(GameEvent.OnObstacleJumped);
        }

        private void OnObstacleDestroyed(object sender, params object[] args)
        {
            m_Fired.Add(GameEvent.OnObstacleDestroyed);
        }
    }
}
