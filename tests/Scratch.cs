using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    private readonly ITestOutputHelper m_Out;
    public Scratch(ITestOutputHelper output) { m_Out = output; }

    [Fact]
    public void Explore()
    {
        using (GameSession game = new GameSession())
        {
            SaveManager.Instance.HasCompletedNewFtux = true;
            SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
            game.Wait(26f);
            foreach (string line in game.Log.Take(80)) m_Out.WriteLine(line);
            m_Out.WriteLine(string.Join(" | ", AudioManager.Instance.PlayLog));
            m_Out.WriteLine(string.Join(" | ", TelraTia.Voiceovers.VoiceoverManager.Instance.PlayLog));
            m_Out.WriteLine(game.Screen());
        }
    }
}
