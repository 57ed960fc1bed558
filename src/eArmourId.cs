/*
 * Names every armour piece as a type-safe enum value and answers which pieces a character has,
 * grouped by enhancement. Each id's string form is read as underscore-separated parts: the last is
 * the body part, the one before it the enhancement, and all earlier parts the character. The first
 * query walks the base-class Values collection once to build a cached character-to-enhancement
 * table. Later queries return copies of its lists. GetArmourEnhancement and GetBodyPart parse a
 * single id the same way without the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class eArmourId : TypeSafeEnum
{
    /// <summary>
    /// Conversion from string is handed to the base-class helper, typed to eArmourId.
    /// </summary>
    public static implicit operator eArmourId(string value)
    {
        return CastedImplicitOperator<eArmourId>(value);
    }
    
    /// <summary>
    /// Reads Value directly, so converting a null id throws NullReferenceException.
    /// </summary>
    public static implicit operator string(eArmourId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }

    /// <summary>
    /// Each character has twelve ids: one per enhancement (PETAL, POWERUP, HEART, EMBER) and body
    /// part (HEAD, BODY, LEGS). The parsing below needs the enhancement segment to match an
    /// eEnhancement name exactly, since Enum.Parse here is case-sensitive and throws
    /// ArgumentException otherwise.
    /// </summary>
    public static readonly eArmourId LILY_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId LILY_PETAL_BODY = new eArmourId();
    public static readonly eArmourId LILY_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId LILY_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId LILY_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId LILY_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId LILY_HEART_HEAD = new eArmourId();
    public static readonly eArmourId LILY_HEART_BODY = new eArmourId();
    public static readonly eArmourId LILY_HEART_LEGS = new eArmourId();
    public static readonly eArmourId LILY_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId LILY_EMBER_BODY = new eArmourId();
    public static readonly eArmourId LILY_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId CRIMSON_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId CRIMSON_PETAL_BODY = new eArmourId();
    public static readonly eArmourId CRIMSON_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId CRIMSON_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId CRIMSON_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId CRIMSON_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId CRIMSON_HEART_HEAD = new eArmourId();
    public static readonly eArmourId CRIMSON_HEART_BODY = new eArmourId();
    public static readonly eArmourId CRIMSON_HEART_LEGS = new eArmourId();
    public static readonly eArmourId CRIMSON_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId CRIMSON_EMBER_BODY = new eArmourId();
    public static readonly eArmourId CRIMSON_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId MAPLE_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId MAPLE_PETAL_BODY = new eArmourId();
    public static readonly eArmourId MAPLE_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId MAPLE_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId MAPLE_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId MAPLE_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId MAPLE_HEART_HEAD = new eArmourId();
    public static readonly eArmourId MAPLE_HEART_BODY = new eArmourId();
    public static readonly eArmourId MAPLE_HEART_LEGS = new eArmourId();
    public static readonly eArmourId MAPLE_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId MAPLE_EMBER_BODY = new eArmourId();
    public static readonly eArmourId MAPLE_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId OAKHEART_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId OAKHEART_PETAL_BODY = new eArmourId();
    public static readonly eArmourId OAKHEART_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId OAKHEART_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId OAKHEART_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId OAKHEART_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId OAKHEART_HEART_HEAD = new eArmourId();
    public static readonly eArmourId OAKHEART_HEART_BODY = new eArmourId();
    public static readonly eArmourId OAKHEART_HEART_LEGS = new eArmourId();
    public static readonly eArmourId OAKHEART_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId OAKHEART_EMBER_BODY = new eArmourId();
    public static readonly eArmourId OAKHEART_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId ROSE_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId ROSE_PETAL_BODY = new eArmourId();
    public static readonly eArmourId ROSE_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId ROSE_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId ROSE_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId ROSE_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId ROSE_HEART_HEAD = new eArmourId();
    public static readonly eArmourId ROSE_HEART_BODY = new eArmourId();
    public static readonly eArmourId ROSE_HEART_LEGS = new eArmourId();
    public static readonly eArmourId ROSE_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId ROSE_EMBER_BODY = new eArmourId();
    public static readonly eArmourId ROSE_EMBER_LEGS = new eArmourId();

    /// <summary>
    /// STAR_FLOWER is why the character is rebuilt from every part before the last two. An id
    /// string STAR_FLOWER_PETAL_HEAD splits into four parts, giving character STAR_FLOWER,
    /// enhancement PETAL and body part HEAD.
    /// </summary>
    public static readonly eArmourId STAR_FLOWER_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_PETAL_BODY = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_HEART_HEAD = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_HEART_BODY = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_HEART_LEGS = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_EMBER_BODY = new eArmourId();
    public static readonly eArmourId STAR_FLOWER_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId THORN_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId THORN_PETAL_BODY = new eArmourId();
    public static readonly eArmourId THORN_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId THORN_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId THORN_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId THORN_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId THORN_HEART_HEAD = new eArmourId();
    public static readonly eArmourId THORN_HEART_BODY = new eArmourId();
    public static readonly eArmourId THORN_HEART_LEGS = new eArmourId();
    public static readonly eArmourId THORN_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId THORN_EMBER_BODY = new eArmourId();
    public static readonly eArmourId THORN_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId VIOLET_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId VIOLET_PETAL_BODY = new eArmourId();
    public static readonly eArmourId VIOLET_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId VIOLET_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId VIOLET_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId VIOLET_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId VIOLET_HEART_HEAD = new eArmourId();
    public static readonly eArmourId VIOLET_HEART_BODY = new eArmourId();
    public static readonly eArmourId VIOLET_HEART_LEGS = new eArmourId();
    public static readonly eArmourId VIOLET_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId VIOLET_EMBER_BODY = new eArmourId();
    public static readonly eArmourId VIOLET_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId MINT_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId MINT_PETAL_BODY = new eArmourId();
    public static readonly eArmourId MINT_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId MINT_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId MINT_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId MINT_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId MINT_HEART_HEAD = new eArmourId();
    public static readonly eArmourId MINT_HEART_BODY = new eArmourId();
    public static readonly eArmourId MINT_HEART_LEGS = new eArmourId();
    public static readonly eArmourId MINT_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId MINT_EMBER_BODY = new eArmourId();
    public static readonly eArmourId MINT_EMBER_LEGS = new eArmourId();

    public static readonly eArmourId ORCHID_PETAL_HEAD = new eArmourId();
    public static readonly eArmourId ORCHID_PETAL_BODY = new eArmourId();
    public static readonly eArmourId ORCHID_PETAL_LEGS = new eArmourId();
    public static readonly eArmourId ORCHID_POWERUP_HEAD = new eArmourId();
    public static readonly eArmourId ORCHID_POWERUP_BODY = new eArmourId();
    public static readonly eArmourId ORCHID_POWERUP_LEGS = new eArmourId();
    public static readonly eArmourId ORCHID_HEART_HEAD = new eArmourId();
    public static readonly eArmourId ORCHID_HEART_BODY = new eArmourId();
    public static readonly eArmourId ORCHID_HEART_LEGS = new eArmourId();
    public static readonly eArmourId ORCHID_EMBER_HEAD = new eArmourId();
    public static readonly eArmourId ORCHID_EMBER_BODY = new eArmourId();
    public static readonly eArmourId ORCHID_EMBER_LEGS = new eArmourId();

    /// <summary>
    /// Three placeholders joined by the same underscore that ID_SEPARATOR splits on.
    /// </summary>
    public const string ARMOUR_ID_FORMAT = "{0}_{1}_{2}";
    public static readonly char[] ID_SEPARATOR = new char[]{'_'};
    
    /// <summary>
    /// Names are parsed from the second-to-last segment of an id string, so renaming a member makes
    /// Enum.Parse throw for every id still using the old name.
    /// </summary>
    public enum eEnhancement
    {
        PETAL,
        POWERUP,
        HEART,
        EMBER
    };
    
    /// <summary>
    /// Null until the first query. It then maps character to enhancement to ids, in the order the
    /// Values collection yields them, and is never rebuilt.
    /// </summary>
    private static Dictionary<eCharacterId, Dictionary<eEnhancement, List<eArmourId>>> m_CharacterArmoursByType = null;
    
    /// <summary>
    /// Returns a new list joining every enhancement's ids for the character, so callers may change
    /// it freely. Enhancement groups follow dictionary enumeration order, which .NET does not
    /// specify. An unknown character logs a warning and yields an empty list.
    /// </summary>
    public static List<eArmourId> GetCharacterArmours(eCharacterId characterId)
    {
	    PopulateCharacterArmourDictionary();

        List<eArmourId> armours = new List<eArmourId>();
        // ContainsKey is checked first because the indexer throws KeyNotFoundException for a
        // character with no ids.
        if(m_CharacterArmoursByType.ContainsKey(characterId))
	    {
            foreach(List<eArmourId> enhancementArmours in m_CharacterArmoursByType[characterId].Values)
            {
                armours.AddRange(enhancementArmours);
            }
	    }
	    else
	    {
		    Debug.LogWarning("No armours defined for " + characterId);
        }
            
        return armours;
    }
    
    /// <summary>
    /// Same lookup narrowed to one enhancement. An unknown character or enhancement logs a warning
    /// naming what was asked for and returns an empty list, never null.
    /// </summary>
    public static List<eArmourId> GetCharacterArmours(eCharacterId characterId, eEnhancement enhancement)
    {
	    PopulateCharacterArmourDictionary();

        if(m_CharacterArmoursByType.ContainsKey(characterId))
	    {
            if(m_CharacterArmoursByType[characterId].ContainsKey(enhancement))
            {
                // A copy, so callers cannot alter the cached list.
                return new List<eArmourId>(m_CharacterArmoursByType[characterId][enhancement]);
            }
		    
		    Debug.LogWarning("No " + enhancement.ToString() + " armours defined for " + characterId);
	    }
	    else
	    {
		    Debug.LogWarning("No armours defined for " + characterId);
        }
	    
	    return new List<eArmourId>();
    }
    
    /// <summary>
    /// Parses without the cached table; for an id string ROSE_HEART_LEGS the second-to-last segment
    /// gives HEART. Fewer than two segments throw IndexOutOfRangeException, and an unknown name
    /// throws ArgumentException from Enum.Parse.
    /// </summary>
    public static eEnhancement GetArmourEnhancement(eArmourId armourId)
    {
        string[] split = armourId.ToString().Split(ID_SEPARATOR);
		return (eEnhancement)Enum.Parse(typeof(eEnhancement), split[split.Length - 2]);
    }
    
    /// <summary>
    /// Takes the final segment and converts it through eBodyPartId's string conversion, so an id
    /// string LILY_EMBER_BODY gives the body part named BODY.
    /// </summary>
    public static eBodyPartId GetBodyPart(eArmourId armourId)
    {
        string[] split = armourId.ToString().Split(ID_SEPARATOR);
	    return (eBodyPartId)split[split.Length - 1];
    }
    
    /// <summary>
    /// Builds the table only while it is null. It iterates the Values collection reached through
    /// LILY_PETAL_HEAD, skips null entries, and groups each id by its parsed character and
    /// enhancement.
    /// </summary>
    private static void PopulateCharacterArmourDictionary()
    {
	    if(m_CharacterArmoursByType == null)
        {
            m_CharacterArmoursByType = new Dictionary<eCharacterId, Dictionary<eEnhancement, List<eArmourId>>>();
		    foreach(eArmourId armourId in LILY_PETAL_HEAD.Values)
		    {
			    if(armourId != null)
			    {
				    string[] split = armourId.ToString().Split(ID_SEPARATOR);
				    string characterIdString = split[0];
				    // Rejoins every segment except the last two. MAPLE keeps just split[0], while
				    // STAR_FLOWER gets its second part back before converting through
				    // eCharacterId's string conversion.
				    for (int i = 1; i < split.Length - 2; i++)
				    {
						characterIdString += "_" + split[i];
				    }
				    
				    eCharacterId characterId = (eCharacterId)characterIdString;
				    
				    var enhancementType = (eEnhancement)Enum.Parse(typeof(eEnhancement), split[split.Length - 2]);
				    // Inner dictionaries and lists are created on first sight, so a character
				    // lists only the enhancements its ids actually use.
				    if(m_CharacterArmoursByType.ContainsKey(characterId) == false)
				    {
					    m_CharacterArmoursByType.Add(characterId, new Dictionary<eEnhancement, List<eArmourId>>());
				    }
				    
                    if(m_CharacterArmoursByType[characterId].ContainsKey(enhancementType) == false)
                    {
					    m_CharacterArmoursByType[characterId].Add(enhancementType, new List<eArmourId>());
				    }
				    
				    m_CharacterArmoursByType[characterId][enhancementType].Add(armourId);
			    }
		    }
	    }
    }
}
