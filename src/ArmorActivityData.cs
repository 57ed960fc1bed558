using System.Collections.Generic;

/// <summary>
/// The armour pieces owned, and the pieces each character wears: one per body part.
/// </summary>
public class ArmorActivityData : ActivityData
{
    public override void Select(string itemId, eCharacterId characterId)
    {
        List<string> selection = GetSelection(characterId);
        eArmourId armour = itemId;

        if (selection == null || armour == null)
        {
            return;
        }

        // Putting on a piece takes off the one worn on the same body part.
        eBodyPartId bodyPart = eArmourId.GetBodyPart(armour);
        selection.RemoveAll(worn => (eArmourId)worn != null && eArmourId.GetBodyPart(worn) == bodyPart);

        base.Select(itemId, characterId);
    }

    public bool IsSelected(eArmourId armourId, eCharacterId characterId)
    {
        return armourId != null && base.IsSelected((string)armourId, characterId);
    }

    public List<eArmourId> GetEquipped(eCharacterId characterId)
    {
        List<eArmourId> equipped = new List<eArmourId>();
        List<string> selection = GetSelection(characterId);

        if (selection != null)
        {
            foreach (string id in selection)
            {
                eArmourId armour = id;
                if (armour != null)
                {
                    equipped.Add(armour);
                }
            }
        }

        return equipped;
    }
}
