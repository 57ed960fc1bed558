using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the failed-run popup's voiceovers: the end of an endless run (a new high score or not),
/// the failed story ride of the run's character, and the line of the popup's notification.
/// </summary>
public class FailedRunVoiceoverEventHandler : VoiceoverEventHandler
{
    private const string NORMAL_MODE_FAILED_FORMAT = "NORMAL_MODE_FAILED_{0}";

    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        Dictionary<string, object> parameters = eventObject as Dictionary<string, object>;
        string voiceoverKey = null;

        switch (eventKey)
        {
            case FailedRunPopupView.EVENT_ENDLESS_RUN_FAIL:
                voiceoverKey = (bool)parameters[FailedRunPopupView.NEW_ENDLESS_HIGH_SCORE] ? VoiceoverResourcesData.ENDLESS_MODE_HIGH_SCORE : VoiceoverResourcesData.ENDLESS_MODE_FAILED;
                break;
            case FailedRunPopupView.EVENT_RUN_FAILED:
                // The failure keys write the character without underscores (NORMAL_MODE_FAILED_STARFLOWER).
                voiceoverKey = string.Format(NORMAL_MODE_FAILED_FORMAT, ((string)parameters[FailedRunPopupView.FAILED_RUN_CHARACTER]).Replace("_", string.Empty));
                break;
            case FailedRunNotification.EVENT_FAILED_RUN_NOTIFICATION:
                voiceoverKey = GetNotificationKey((FailedRunNotification.eNotificationState)parameters[FailedRunNotification.NOTIFICATION_STATE]);
                break;
        }

        // The callbacks run even without a voiceover.
        PlayVO(voiceoverKey == null ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }

    /// <summary>
    /// The other notifications (multiple fails, equip armour) have no clip.
    /// </summary>
    private static string GetNotificationKey(FailedRunNotification.eNotificationState state)
    {
        switch (state)
        {
            case FailedRunNotification.eNotificationState.NO_ENERGY:
                return VoiceoverResourcesData.FAILED_RUN_NO_ENERGY;
            case FailedRunNotification.eNotificationState.NEW_ITEM:
                return VoiceoverResourcesData.FAILED_RUN_NEW_ITEMS;
            default:
                return null;
        }
    }
}
