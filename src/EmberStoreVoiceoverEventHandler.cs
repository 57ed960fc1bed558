using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the ember store's voiceover: the prompt for a player without enough embers, which the
/// store sends as it opens.
/// </summary>
public class EmberStoreVoiceoverEventHandler : VoiceoverEventHandler
{
    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        // The store sends its event with true alone, so the first of the two lines plays. The
        // callbacks run even without a voiceover.
        PlayVO(eventKey == EmberStorePopupView.NOT_ENOUGH_EMBERS_EVENT ? GetVoiceoverResource(VoiceoverResourcesData.EMBER_STORE_NOT_ENOUGH) : null, onStart, onEnd);
    }
}
