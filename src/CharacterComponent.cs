/// <summary>
/// Base for the parts of a character. Initialize stores the id and data and registers as an
/// observer of that data, and OnDestroy unregisters. OnNotify reacts only to the
/// "CharacterDataUpdated" string sent by this component's own data, and calls OnDataUpdated.
/// Subclasses override OnDataUpdated, Refresh and EditorSetup, and call the base Initialize.
/// </summary>
public class CharacterComponent : Observer
{
    protected CharacterData m_CharacterData;
    protected eCharacterId m_CharacterId = eCharacterId.LILY;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_CharacterData != null)
        {
            m_CharacterData.UnregisterObserver(this);
        }
    }

	public virtual void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        m_CharacterId = characterId;
        m_CharacterData = characterData;
        if (m_CharacterData != null)
        {
            m_CharacterData.RegisterObserver(this);
        }
	}

    public virtual void Refresh() { }

    public virtual void EditorSetup(eCharacterId characterId) { }

    protected virtual void OnDataUpdated() { }

	public override void OnNotify(ISubject aSubject, object aArgs)
	{
		base.OnNotify(aSubject, aArgs);

        if (aSubject == m_CharacterData && aArgs is string)
        {
            string update = aArgs as string;
            if (update.CompareTo("CharacterDataUpdated") == 0)
            {
                OnDataUpdated();
            }
        }
	}
}
