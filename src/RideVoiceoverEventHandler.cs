using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the ride's voiceovers: the speed burst, the low energy sequence and the bio of the ride's
/// character once the ride is under way. The final run prompt (FINAL_RUN_VO) has no clip.
/// </summary>
public class RideVoiceoverEventHandler : VoiceoverEventHandler
{
    private const string CHARACTER_BIO_FORMAT = "{0}_BIO";

    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string voiceoverKey = null;

        switch (eventKey)
        {
            case GameSceneView.EVENT_RUN_START:
                // The bio keys write the character without underscores (STARFLOWER_BIO).
                voiceoverKey = string.Format(CHARACTER_BIO_FORMAT, ((RideDefinition)eventObject).CharacterId.Value.Replace("_", string.Empty));
                break;
            case SpeedBurstContext.EVENT_SPEED_BURST:
                voiceoverKey = VoiceoverResourcesData.STARTOFRUN_SPEEDBURST;
                break;
            case LowEnergySequence.EVENT_LOW_ENERGY:
                voiceoverKey = VoiceoverResourcesData.ENERGY_LOW_INGAME;
                break;
        }

        // The callbacks run even without a voiceover.
        PlayVO(voiceoverKey == null ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }
}
