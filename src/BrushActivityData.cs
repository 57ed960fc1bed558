using System.Collections.Generic;

/// <summary>
/// The brushes owned, and the one brush each character uses.
/// </summary>
public class BrushActivityData : ActivityData
{
    public override void Select(string itemId, eCharacterId characterId)
    {
        if (GetSelection(characterId) != null)
        {
            GetSelection(characterId).Clear();
        }

        base.Select(itemId, characterId);
    }

    public bool IsSelected(eBrushId brushId, eCharacterId characterId)
    {
        return brushId != null && base.IsSelected((string)brushId, characterId);
    }

    /// <summary>
    /// The character's brush; the default brush when none was chosen.
    /// </summary>
    public eBrushId GetSelected(eCharacterId characterId)
    {
        List<string> selection = GetSelection(characterId);
        eBrushId brush = selection != null && selection.Count > 0 ? (eBrushId)selection[0] : null;
        return brush ?? eBrushId.DEFAULT;
    }
}
