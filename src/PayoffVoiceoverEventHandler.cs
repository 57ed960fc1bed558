using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the voiceovers of the successful run payoff's states: the branches revealed after the
/// first ride, and the ending of the run's character once the whole game is complete.
/// </summary>
public class PayoffVoiceoverEventHandler : VoiceoverEventHandler
{
    private const string CHARACTER_ENDING_FORMAT = "{0}_ENDING";

    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string voiceoverKey = null;

        switch (eventKey)
        {
            case StoryModeSuccessNewBranchesState.NEW_BRANCH_REVEAL_VO:
                voiceoverKey = VoiceoverResourcesData.FTUX_02_NEW_BRANCHES;
                break;
            case StoryModeSuccessPayoffGameCompleteState.EVENT_GAME_COMPLETE:
                voiceoverKey = PayoffController.IsInPayoff ? string.Format(CHARACTER_ENDING_FORMAT, PayoffController.PayoffCharacter.Value.Replace("_", string.Empty)) : null;
                break;
        }

        // The callbacks run even without a voiceover, so the states waiting on them go on.
        PlayVO(string.IsNullOrEmpty(voiceoverKey) ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }
}
