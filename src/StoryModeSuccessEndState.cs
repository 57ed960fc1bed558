/// <summary>
/// Last payoff state of a successful run: ends the payoff.
/// </summary>
public class StoryModeSuccessEndState : StoryModeSuccessPayoffState
{
    public override void OnBegin()
    {
        base.OnBegin();

        m_PayoffContext.EndPayoff();
    }
}
