/// <summary>
/// The decorations owned, and the ones each character has placed in the stable (any number).
/// </summary>
public class DecorActivityData : ActivityData
{
    public bool IsSelected(eDecorationId decorationId, eCharacterId characterId)
    {
        return decorationId != null && base.IsSelected((string)decorationId, characterId);
    }
}
