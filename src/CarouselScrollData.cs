/*
 * Builds the carousel's item list at startup. It reads the configured character order, gives each
 * carousel item its index, and then sorts the items so locked characters come before unlocked
 * ones. Unlocked characters follow the configured order, and locked ones are ordered by ember
 * cost. Visibility toggling is turned into a no-op, and the progression shader is set up from the
 * achievement state.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using JalriZa.Extensions;

public class CarouselScrollData : ScrollData 
{
    private const string CONFIG_KEY_CHARACTER_ORDER = "CharacterCarouselOrder";

    /// <summary>
    /// Static, so every CarouselScrollData shares it, and each Initialization call appends to it.
    /// </summary>
    private static List<eCharacterId> m_CharacterOrderList = new List<eCharacterId>();
    
    [Header("Progression Shader")]
    [SerializeField] private ApplyProgressionShader m_ProgressionShaderController;

    public override void Initialization(bool forceInitialized = true)
    {
        base.Initialization(forceInitialized);

        var charactersArrayList = GenericFunctions.GetConfigurationArrayList(CONFIG_KEY_CHARACTER_ORDER, null);
        // Each configured entry is turned into a character through its string form.
        if (charactersArrayList is ArrayList)
        {
            foreach (var character in charactersArrayList as ArrayList)
            {
                var enumCharacter = (eCharacterId)character.ToString();
                m_CharacterOrderList.Add(enumCharacter);
            }
        }

        // Items receive their index before the sort below, so the index is the pre-sort position.
        for (int i = 0; i < m_ComponentList.Count; ++i)
        {
            if (m_ComponentList[i] is CarouselScrollDataItem)
                ((CarouselScrollDataItem)m_ComponentList[i]).Initialize(i);
        }      

        // Sorts the list so that the locked children appear before unlocked children.
        m_ComponentList.Sort(SortByLocked);

        if (m_ProgressionShaderController != null)
            m_ProgressionShaderController.Initialize(AchievementManager.Instance.GetProgressionState());
    }

    /// <summary>
    /// Empty override, so the base visibility toggling never happens for carousel items.
    /// </summary>
    public override void SetComponentVisible(ScrollDataItem dataItem, bool visible)
    {

    }
    
    // Sorts the list so that the locked children appear before unlocked children.
    static int SortByLocked(ScrollDataItem x, ScrollDataItem y)
    {
        // Result below zero puts x first. Example: a locked x with an unlocked y returns -1, so
        // the locked item sorts ahead.
        LockableCarouselScrollDataItem xItem = x as LockableCarouselScrollDataItem;
        LockableCarouselScrollDataItem yItem = y as LockableCarouselScrollDataItem;

        var xIsUnlocked = !xItem.CharacterId.IsItemLocked();
        var yIsUnlocked = !yItem.CharacterId.IsItemLocked();

        var XIsLockedOverYCondition = xIsUnlocked && !yIsUnlocked;
        if (XIsLockedOverYCondition)
            return 1;
        
        var YIsLockedOverXCondition = !xIsUnlocked && yIsUnlocked;
        if (YIsLockedOverXCondition)
            return -1;

        // Despite the variable name, this branch is reached when both items are unlocked. They are
        // ordered by position in the configured list, and a character missing from it gets -1, so
        // it sorts first.
        var bothAreLocked = xIsUnlocked && yIsUnlocked;
        if (bothAreLocked)
            return m_CharacterOrderList.IndexOf(xItem.CharacterId).CompareTo(m_CharacterOrderList.IndexOf(yItem.CharacterId));
        
        // Only two locked items reach this line, and they are ordered by ascending ember cost.
        // List.Sort is not stable, so items with equal cost have no fixed order.
        return xItem.EmberCost.CompareTo(yItem.EmberCost);
    }
}
