/// <summary>
/// Last payoff state of a failed run: ends the payoff.
/// </summary>
public class StoryModeFailEndState : StoryModeFailPayoffState
{
    public override void OnBegin()
    {
        base.OnBegin();

        m_PayoffContext.EndPayoff();
    }
}
