using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the daily bonus popup's voiceovers: a line for the first and for the second view of the
/// popup, none for later views.
/// </summary>
public class DailyBonusVoiceoverEventHandler : VoiceoverEventHandler
{
    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string voiceoverKey = null;

        // The popup sends its view count, 1 on the first view.
        if (eventKey == DailyBonusPopupView.DAILY_BONUS_VIEW_EVENT && eventObject is int)
        {
            if ((int)eventObject == 1)
            {
                voiceoverKey = VoiceoverResourcesData.DAILY_BONUS_1;
            }
            else if ((int)eventObject == 2)
            {
                voiceoverKey = VoiceoverResourcesData.DAILY_BONUS_2;
            }
        }

        // The callbacks run even without a voiceover.
        PlayVO(voiceoverKey == null ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }
}
