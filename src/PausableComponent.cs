/// <summary>
/// Registers its owner with PauseManager for as long as it lives, so the owner hears OnPause and
/// OnResume.
/// </summary>
public class PausableComponent
{
    private readonly IPausable m_Owner;

    public PausableComponent(IPausable owner)
    {
        m_Owner = owner;
        PauseManager.Instance.Register(m_Owner);
    }

    public void Unregister()
    {
        if (!PauseManager.IsInstanceNull)
        {
            PauseManager.Instance.Unregister(m_Owner);
        }
    }
}
