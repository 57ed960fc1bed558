using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the trophy menu's voiceovers: the first visit without a trophy to collect, and the
/// prompt to collect the first trophy.
/// </summary>
public class TrophyMenuVoiceoverEventHandler : VoiceoverEventHandler
{
    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string voiceoverKey = null;
        if (eventKey == TrophyMenuView.ACHIEVEMENTS_ACCESSED_FIRST_TIME_NO_TROPHY)
        {
            voiceoverKey = VoiceoverResourcesData.ACHIEVEMENTS_SCREEN;
        }
        else if (eventKey == TrophyMenuView.COLLECT_TROHPY_FTUX)
        {
            voiceoverKey = VoiceoverResourcesData.FTUX_18_COLLECT;
        }

        // The callbacks run even without a voiceover.
        PlayVO(voiceoverKey == null ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }
}
