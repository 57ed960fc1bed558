/// <summary>
/// State of a payoff sequence: it may open another view and wait until the payoff is resumed from
/// there (ResumeState), and the player may skip it.
/// </summary>
public class PayoffState : State
{
    protected bool m_HasSkipped;

    public bool HasSkipped
    {
        get { return m_HasSkipped; }
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_HasSkipped = false;
    }

    /// <summary>
    /// Called when the payoff is resumed, typically by the view this state opened.
    /// </summary>
    public virtual void ResumeState()
    {
    }

    /// <summary>
    /// Records the skip; each state decides what skipping does to it.
    /// </summary>
    public virtual void Skip()
    {
        m_HasSkipped = true;
    }
}
