/*
 * Defines a fixed set of decoration ids, eight per named group, that convert to and from strings
 * through the TypeSafeEnum base, and groups them by character. On the first call to
 * GetCharacterDecorations, PopulateCharacterDecorationDictionary builds one shared static
 * dictionary by splitting each id's string form on underscores and dropping the final piece to get
 * an eCharacterId. Later calls reuse that dictionary and return a fresh copy of the matching list,
 * so callers never receive the cached lists themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Decorations id
public class eDecorationId:TypeSafeEnum
{
	//-------- Lily ---------------------------------------------------------
	public static readonly eDecorationId LILY_01 = new eDecorationId();
	/// <summary>
	/// Each block declares eight ids named GROUP_NN, and the grouping code treats the number as the
	/// final underscore-separated piece of the id string.
	/// </summary>
	public static readonly eDecorationId LILY_02 = new eDecorationId();
	public static readonly eDecorationId LILY_03 = new eDecorationId();
	public static readonly eDecorationId LILY_04 = new eDecorationId();
	public static readonly eDecorationId LILY_05 = new eDecorationId();
	public static readonly eDecorationId LILY_06 = new eDecorationId();
	public static readonly eDecorationId LILY_07 = new eDecorationId();
	public static readonly eDecorationId LILY_08 = new eDecorationId();

	//-------- Crimson ------------------------------------------------------
	public static readonly eDecorationId CRIMSON_01 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_02 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_03 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_04 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_05 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_06 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_07 = new eDecorationId();
	public static readonly eDecorationId CRIMSON_08 = new eDecorationId();

	//-------- Maple --------------------------------------------------------
	public static readonly eDecorationId MAPLE_01 = new eDecorationId();
	public static readonly eDecorationId MAPLE_02 = new eDecorationId();
	public static readonly eDecorationId MAPLE_03 = new eDecorationId();
	public static readonly eDecorationId MAPLE_04 = new eDecorationId();
	public static readonly eDecorationId MAPLE_05 = new eDecorationId();
	public static readonly eDecorationId MAPLE_06 = new eDecorationId();
	public static readonly eDecorationId MAPLE_07 = new eDecorationId();
	public static readonly eDecorationId MAPLE_08 = new eDecorationId();

	//-------- Oakheart -----------------------------------------------------
	public static readonly eDecorationId OAKHEART_01 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_02 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_03 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_04 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_05 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_06 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_07 = new eDecorationId();
	public static readonly eDecorationId OAKHEART_08 = new eDecorationId();

	//-------- Rose ---------------------------------------------------------
	public static readonly eDecorationId ROSE_01 = new eDecorationId();
	public static readonly eDecorationId ROSE_02 = new eDecorationId();
	public static readonly eDecorationId ROSE_03 = new eDecorationId();
	public static readonly eDecorationId ROSE_04 = new eDecorationId();
	public static readonly eDecorationId ROSE_05 = new eDecorationId();
	public static readonly eDecorationId ROSE_06 = new eDecorationId();
	public static readonly eDecorationId ROSE_07 = new eDecorationId();
	public static readonly eDecorationId ROSE_08 = new eDecorationId();

	//-------- StarFlower ---------------------------------------------------
	public static readonly eDecorationId STAR_FLOWER_01 = new eDecorationId();
	/// <summary>
	/// STAR_FLOWER has a two-word prefix: a string like STAR_FLOWER_02 splits into three pieces,
	/// and the grouping loop rejoins the first two as STAR_FLOWER.
	/// </summary>
	public static readonly eDecorationId STAR_FLOWER_02 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_03 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_04 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_05 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_06 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_07 = new eDecorationId();
	public static readonly eDecorationId STAR_FLOWER_08 = new eDecorationId();

	//-------- Thorn --------------------------------------------------------
	public static readonly eDecorationId THORN_01 = new eDecorationId();
	public static readonly eDecorationId THORN_02 = new eDecorationId();
	public static readonly eDecorationId THORN_03 = new eDecorationId();
	public static readonly eDecorationId THORN_04 = new eDecorationId();
	public static readonly eDecorationId THORN_05 = new eDecorationId();
	public static readonly eDecorationId THORN_06 = new eDecorationId();
	public static readonly eDecorationId THORN_07 = new eDecorationId();
	public static readonly eDecorationId THORN_08 = new eDecorationId();

	//-------- Violet -------------------------------------------------------
	public static readonly eDecorationId VIOLET_01 = new eDecorationId();
	public static readonly eDecorationId VIOLET_02 = new eDecorationId();
	public static readonly eDecorationId VIOLET_03 = new eDecorationId();
	public static readonly eDecorationId VIOLET_04 = new eDecorationId();
	public static readonly eDecorationId VIOLET_05 = new eDecorationId();
	public static readonly eDecorationId VIOLET_06 = new eDecorationId();
	public static readonly eDecorationId VIOLET_07 = new eDecorationId();
	public static readonly eDecorationId VIOLET_08 = new eDecorationId();

	//-------- Mint ---------------------------------------------------------
	public static readonly eDecorationId MINT_01 = new eDecorationId();
	public static readonly eDecorationId MINT_02 = new eDecorationId();
	public static readonly eDecorationId MINT_03 = new eDecorationId();
	public static readonly eDecorationId MINT_04 = new eDecorationId();
	public static readonly eDecorationId MINT_05 = new eDecorationId();
	public static readonly eDecorationId MINT_06 = new eDecorationId();
	public static readonly eDecorationId MINT_07 = new eDecorationId();
	public static readonly eDecorationId MINT_08 = new eDecorationId();

	//-------- Orchid -------------------------------------------------------
	public static readonly eDecorationId ORCHID_01 = new eDecorationId();
	public static readonly eDecorationId ORCHID_02 = new eDecorationId();
	public static readonly eDecorationId ORCHID_03 = new eDecorationId();
	public static readonly eDecorationId ORCHID_04 = new eDecorationId();
	public static readonly eDecorationId ORCHID_05 = new eDecorationId();
	public static readonly eDecorationId ORCHID_06 = new eDecorationId();
	public static readonly eDecorationId ORCHID_07 = new eDecorationId();
	public static readonly eDecorationId ORCHID_08 = new eDecorationId();

	//-------- Constructors ---------------------------------------------
	public eDecorationId() : base()
	{
	}

	//-------- Methods ---------------------------------------------------
	public static implicit operator eDecorationId(string value) 
	{
		// Lets a string be used wherever an eDecorationId is expected, and the base class's
		// CastedImplicitOperator matches the string to an instance.
		return CastedImplicitOperator<eDecorationId>(value);
	}

	public static implicit operator string(eDecorationId typeSafeEnum) 
	{
		// Returns the Value held by the base class; passing a null reference throws
		// NullReferenceException instead of yielding null.
		return typeSafeEnum.Value;
	}

	/// <summary>
	/// Returns a list of all the decorations available for the given character ID
	/// </summary>
	public static List<eDecorationId> GetCharacterDecorations(eCharacterId characterId)
	{
		// Builds the shared dictionary on the first call only; every later call finds it non-null
		// and returns straight away.
		PopulateCharacterDecorationDictionary();
		
		// A new list is returned so a caller adding or removing items cannot alter the cached list
		// for that character.
		List<eDecorationId> list = new List<eDecorationId>();

		// The lookup uses eCharacterId's Equals and GetHashCode, the same ones used when the
		// dictionary was filled.
		if(m_CharacterDecorations.ContainsKey(characterId))
		{
			list.AddRange(m_CharacterDecorations[characterId]);
		}
		else
		{
			// An unknown character is not treated as an error: the warning is logged and the empty
			// list is still returned.
			Debug.LogWarning("No decorations defined for " + (string)characterId);
		}

		return list;
	}

	/// <summary>
	/// Populates a dictionary mapping character IDs to lists of their decorations,
	/// only if the dictionary hasn't been populated yet.
	/// </summary>
	private static void PopulateCharacterDecorationDictionary()
	{
		// The null check makes this run once; after the assignment below the dictionary is never
		// rebuilt, even if filling it stopped partway.
		if(m_CharacterDecorations != null) return;

		m_CharacterDecorations = new Dictionary<eCharacterId, List<eDecorationId>>();

		// Iterates the Values collection of the base type, reached through the LILY_01 instance,
		// and skips any null entries in it.
		foreach(eDecorationId decoration in LILY_01.Values)
		{
			if(decoration == null) continue;

			//Split decoration id into pieces to build character id from
			string[] decorationSubStrings = decoration.ToString().Split(ID_SEPARATOR);
			// Worked example: LILY_04 splits into LILY and 04, so the loop below runs zero times
			// and the key is LILY. A string with no underscore becomes its own key whole.
			string characterIdString = decorationSubStrings[0];
			// Stops one piece short of the end so the trailing number is dropped, and rejoins each
			// middle piece with an underscore.
			for(int i = 1; i < decorationSubStrings.Length - 1; i++)
			{
				characterIdString += "_" + decorationSubStrings[i];
			}

			//Create a new character ID from the string
			eCharacterId characterId = characterIdString;
			// The first decoration seen for a character creates its list and later ones append to
			// it, so each list keeps the order in which Values yields them.
			if(!m_CharacterDecorations.ContainsKey(characterId))
			{
				//If this character isn't already in the dictionary, add it with a list for its decorations
				m_CharacterDecorations.Add(characterId, new List<eDecorationId>());
			}

			//Add decoration to list for this character
			m_CharacterDecorations[characterId].Add(decoration);
		}
	}

	/// <summary>
	/// Separator shared with the grouping loop, which takes everything before the last occurrence
	/// of this character as the character id.
	/// </summary>
	public static readonly char[] ID_SEPARATOR = new char[]{'_'};
	/// <summary>
	/// Stays null until the first GetCharacterDecorations call; after that it maps each derived
	/// character id to its decorations.
	/// </summary>
	private static Dictionary<eCharacterId, List<eDecorationId>> m_CharacterDecorations = null;
}
