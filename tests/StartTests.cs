/*
 * Checks how a session starts: the quality benchmark and its stored tier, the command host, the
 * intro's route to the first ride or the treetop, the full-device dialog, and the rewards for a
 * player with earlier achievements. Tests that need a second launch end the first GameSession and
 * open another on its DataPath. The others set save state on a running session before the intro
 * makes its choice, then advance time with Wait and read the flow, the log and the managers.
 */
using System.Linq;
using System.Reflection;
using JalriZa.Extensions;
using TelraTia.Settings.Configurations;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void J01_BenchmarkSavesTheTierAndGoesToTheSplash()
    {
        using (GameSession game = new GameSession())
        {
            Assert.IsType<Benchmark>(game.Flow.CurrentView);

            game.Wait(0.1f);

            // -1 is the default when nothing is stored, so this fails if the benchmark saved no
            // tier; 0.1 s is enough for it to save HIGH and go on to SPLASH.
            Assert.Equal((int)Benchmark.BenchmarkQuality.HIGH, UserPreferences.Load("ANDROID_QUALITY", -1));
            Assert.Equal("SPLASH", game.CurrentViewKey);
            Assert.Equal("GO_TO_SPLASH", game.Flow.LastUsedActionKey);
        }
    }

    [Fact]
    public void HostAnswersACommandWithoutItsArgumentAsUnknownAndGoesOn()
    {
        using (GameSession game = new GameSession())
        {
            System.IO.StringWriter output = new System.IO.StringWriter();

            // Program.Command returns true for both lines: a command missing its argument is
            // reported as unknown in the output and the host goes on, so the wait still runs the
            // game on to SPLASH.
            Assert.True(Program.Command("swipe", output));
            Assert.True(Program.Command("wait 0.1", output));

            Assert.StartsWith("unknown command: swipe", output.ToString());
            Assert.Equal("SPLASH", game.CurrentViewKey);
        }
    }

    [Fact]
    public void J01_StoredTierSkipsTheBenchmarkOnTheNextSession()
    {
        string dataPath;
        using (GameSession first = new GameSession())
        {
            first.Wait(0.1f);
            dataPath = first.DataPath;
            // A tier the benchmark never stores, so a benchmark run again would overwrite it.
            UserPreferences.Save("ANDROID_QUALITY", (int)Benchmark.BenchmarkQuality.MID);
        }

        using (GameSession second = new GameSession(dataPath))
        {
            // The second session is at SPLASH within 0.1 s and MID is still stored, so the
            // benchmark did not run again.
            second.Wait(0.1f);

            Assert.Equal("SPLASH", second.CurrentViewKey);
            Assert.Equal((int)Benchmark.BenchmarkQuality.MID, UserPreferences.Load("ANDROID_QUALITY", -1));
        }
    }

    [Fact]
    public void J02_FirstRunIntroLeadsToTheFirstRide()
    {
        using (GameSession game = new GameSession())
        {
            // At 1.5 s a first-time player is in the intro video; by 3.5 s the intro has gone to
            // the game scene, and the user type holds the app version.
            game.Wait(1.5f);
            Assert.IsType<IntroVideoView>(game.Flow.CurrentView);

            game.Wait(2f);

            Assert.Contains(game.Log, line => line.Contains("--GO_TO_GAME_SCENE-->"));
            Assert.Equal(Application.version, SaveManager.Instance.UserType);
        }
    }

    [Fact]
    public void J02_ReturningPlayerIntroLeadsToTheTreetop()
    {
        using (GameSession game = new GameSession())
        {
            // Setting the flag before the intro ends sends it to the treetop, and a returning
            // player's user type stays empty.
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(3.5f);

            Assert.Contains(game.Log, line => line.Contains("--GO_TO_TREETOP-->"));
            Assert.DoesNotContain(game.Log, line => line.Contains("GO_TO_GAME_SCENE"));
            Assert.Equal(string.Empty, SaveManager.Instance.UserType);
        }
    }

    [Fact]
    public void J02_AFullDeviceHoldsTheIntroUntilSpaceIsFreed()
    {
        using (GameSession game = new GameSession())
        {
            SaveManager.Instance.HasCompletedNewFtux = true;
            game.Wait(0.5f);
            // The save folder's file system is full (/proc has no free space); what was saved still reads.
            FieldInfo dataPath = typeof(Player).GetField("m_DataPath", BindingFlags.NonPublic | BindingFlags.Static);
            dataPath.SetValue(null, "/proc");
            game.Wait(1f);
            Assert.Equal("DIALOG_PROMPT", game.CurrentViewKey);
            Assert.Contains("m_MessageText: Your device is full. Free some space to continue.", game.Screen());

            // The data path is restored before confirming, so the intro goes on to the treetop
            // without an exception.
            dataPath.SetValue(null, game.DataPath);
            game.Tap("m_ConfirmButton");
            game.Wait(3.5f);

            Assert.Contains(game.Log, line => line.Contains("INTRO --GO_TO_TREETOP--> TREETOP"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    [Fact]
    public void J02_LegacyPlayerWithAnAchievementGetsArmourAndTheCharacter()
    {
        using (GameSession game = new GameSession())
        {
            // A completed Rose_04 achievement before the intro makes this a 1.0 user: Rose's
            // powerup head armour is given but not the body, Rose is unlocked while Mint stays
            // locked, and the first ride still starts.
            AchievementManager.Instance.GetAchievements("Rose")["Rose_04"].IsCompleted = true;
            game.Wait(3.5f);

            Assert.Equal("1.0", SaveManager.Instance.UserType);
            Assert.True(StableDataManager.Instance.IsPurchased("ROSE_POWERUP_HEAD", ActivityScrollableObject.eActivity.ARMOR));
            Assert.False(StableDataManager.Instance.IsPurchased("ROSE_POWERUP_BODY", ActivityScrollableObject.eActivity.ARMOR));
            // The locked-item cache is refreshed first, so IsItemLocked reads the character that
            // was just granted.
            StoreExtensions.UpdateLockedItemCache();
            Assert.False(eCharacterId.ROSE.IsItemLocked());
            Assert.True(eCharacterId.MINT.IsItemLocked());
            Assert.Contains(game.Log, line => line.Contains("--GO_TO_GAME_SCENE-->"));
        }
    }
}
