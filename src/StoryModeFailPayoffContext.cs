/// <summary>
/// PayoffContext for a failed story mode (or endless) run: the double embers offer, then the
/// failed run popup, then a retry or the end of the payoff.
/// </summary>
public class StoryModeFailPayoffContext : PayoffContext
{
    /// <summary>
    /// Starts this payoff, at the double embers offer unless another state is given.
    /// </summary>
    public override void StartPayoff(string startingPayoffStateId = "")
    {
        base.StartPayoff(startingPayoffStateId);

        if (string.IsNullOrEmpty(startingPayoffStateId))
        {
            SetCurrentState(eStoryModeFailPayoffStateId.DOUBLE_EMBERS_STATE);
        }
        else
        {
            SetCurrentState(startingPayoffStateId);
        }
    }
}
