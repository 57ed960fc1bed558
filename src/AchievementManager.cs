/*
 * Loads achievement definitions from an XML resource into named categories and answers lock,
 * completion and reward queries by scanning them. Each category is a sorted dictionary of
 * achievements keyed by name. The lazily created singleton loads achievements in its constructor,
 * but the per-character high score tables stay empty until Initialize loads them from SaveManager
 * as JSON. CompleteAchievement closes a run: it marks the achievement completed, keeps and saves
 * the best petal score, notifies trophies, adds any end-of-run bonus and grants embers.
 * Progression thresholds are read lazily from configuration and map the count of completed
 * achievements to a stage number.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using System.Security.Cryptography;
using System.Linq;
using TrophySystem;
using TelraTia;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;

/// <summary>
/// Achievement system that will keep track of the achievement.<br />
/// Also keep track of the high scores and give the embers.
/// </summary>
public class AchievementManager
{
	//--------------------------------------------------------------------------------------------------------
	//------------------------- private and protected variables ------------------------------------------------
	//--------------------------------------------------------------------------------------------------------

	private const string XML_PATH						= "XML/Achievements";
	/// <summary>
	/// Tag names searched in the XML; each category element must carry a name attribute, and its
	/// achievement elements are looked up inside it.
	/// </summary>
	private const string ACHIEVEMENT_CATEGORIES_ELEMENT	= "AchievementCategory";
	/// <summary>
	/// Also used in LoadAchievementElements as the default type name passed to Type.GetType when an
	/// element has no classType attribute.
	/// </summary>
	private const string ACHIEVEMENT_ELEMENT			= "Achievement";

	
	// Defines whether or not save data should be encrypted
	public static bool m_UseEncryptionSaving = true;

	// Save the instance when it was initialized
	private static AchievementManager m_Instance;	

	private const string NAME_GENERIC_ATTRIBUTE			= "name";
	private const string CLASS_TYPE_GENERIC_ATTRIBUTE	= "classType";	

	/// <summary>
	/// Default category for the finders, GetAchievements and ResetAchievements callers that pass no
	/// category.
	/// </summary>
	public const string GENERIC_ACHIEVEMENT_CATEGORY	= "Generic";

	/// <summary>
	/// Outer key is the category name from the XML. The inner dictionary is keyed and sorted by
	/// achievement name with the default string comparer, so "first" in every finder means first in
	/// that sorted order, not in XML order.
	/// </summary>
	private Dictionary<string, SortedDictionary<string, Achievement>> m_Achievements = new Dictionary<string, SortedDictionary<string, Achievement>>();
	
	/// <summary>
	/// Save key under which SaveHighScores stores, and LoadHighScores reads, the JSON table of high
	/// scores.
	/// </summary>
	private const string HIGH_SCORE_KEY						= "HighScores";
	
	/// <summary>
	/// Holds the score a character's high score had before its last improvement in
	/// CompleteAchievement; 0 when there is nothing earlier.
	/// </summary>
	private Dictionary<eCharacterId, int> m_PreviousHighScores = new Dictionary<eCharacterId, int>();
	private Dictionary<eCharacterId, int> m_HighScores = new Dictionary<eCharacterId, int>();


	//--------------------------------------------------------------------------------------------------------
	//------------------------ public and internal variables ---------------------------------------------------
	//--------------------------------------------------------------------------------------------------------

	public static AchievementManager Instance
	{
		get 
		{
			// The first access builds the instance, and the constructor loads the achievement XML.
			if(m_Instance == null)
				m_Instance = new AchievementManager();
			
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Lets callers test for an instance without the Instance getter creating one and loading the
	/// XML.
	/// </summary>
	public static bool IsInstanceNull
	{
		get{ return m_Instance == null; }
	}

	//--------------------------------------------------------------------------------------------------------
	public Dictionary<string, SortedDictionary<string, Achievement>> Achievements { get { return m_Achievements; } }


	//--------------------------------------------------------------------------------------------------------
	//--------------------------- Constructors & Destructor ------------------------------------------------
	//--------------------------------------------------------------------------------------------------------
	private AchievementManager()
	{ 
		// Only achievements load here; high scores wait for Initialize.
		LoadAchievements();
	}
	
	//-----------------------------------------------------------
	~AchievementManager()
	{
		m_Instance = null;
		m_Achievements.Clear();
		m_Achievements = null;		
	}

	//--------------------------------------------------------------------------------------------------------
	//------------------------------------ Public Methods ------------------------------------------------------
	//--------------------------------------------------------------------------------------------------------

	//-----------------------------------------------------------	
	public void UnlockAchievement(string achievementName, bool isCompleted)
	{
		//Go through all the adventures to search for the achievement with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				// Matches on UnlockedBy rather than Name, so one call can change several
				// achievements across all categories; passing false sets IsLocked back to true.
				if(achievement.UnlockedBy == achievementName)
					achievement.IsLocked = !isCompleted;
			}
		}
	}
	
	//-----------------------------------------------------------
	public Achievement FindNextIncompleteAchievement(string category = GENERIC_ACHIEVEMENT_CATEGORY)
	{
		// Returns the first achievement in sorted order that is unlocked and not completed; null
		// when the category is unknown or none qualifies.
		if(m_Achievements != null && m_Achievements.ContainsKey(category))
		{
			foreach(Achievement achievement in m_Achievements[category].Values)
			{
				if(!achievement.IsLocked && !achievement.IsCompleted)
					return achievement;
			}
		}
		
		return null;
	}
	
	//-----------------------------------------------------------
	public Achievement.sReward FindNextIncompleteAchievementReward(string rewardName)
	{
		// Searches every category and returns the first reward named rewardName whose achievement
		// is unlocked and incomplete, or null.
		if(m_Achievements == null)
			return null;
		
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				//Go through all achievements in an adventure
				foreach(Achievement.sReward reward in achievement.Rewards)
				{
					//Get first incomplete achievement reward
					if(!achievement.IsLocked && !achievement.IsCompleted && reward.m_RewardName.Equals(rewardName))
						return reward;
				}
			}
		}
		
		return null;
	}	
	
	//-----------------------------------------------------------
	public Achievement FindNextRepeatableAchievement(string category = GENERIC_ACHIEVEMENT_CATEGORY)
	{
		// Returns the first repeatable achievement in the category, whatever its lock or
		// completion state.
		if(m_Achievements != null && m_Achievements.ContainsKey(category))
		{
			foreach(Achievement achievement in m_Achievements[category].Values)
			{
				if(achievement.IsRepeatable)
					return achievement;
			}
		}
		
		return null;
	}	
	
	//--------------------------------------------------------------------------------------------------------
	//------------------------------- Accessors/Mutators -------------------------------------------------------
	//--------------------------------------------------------------------------------------------------------

	//-----------------------------------------------------------
	public virtual SortedDictionary<string, Achievement> GetAchievements(string achievementCategory = GENERIC_ACHIEVEMENT_CATEGORY)
	{
		// Unknown categories give null, which GetAllAchievementsForCharacter and
		// IsRewardEarned(category, name) dereference without a check.
		if(m_Achievements.ContainsKey(achievementCategory))
			return m_Achievements[achievementCategory];
		
		return null;
	}
	
	//-----------------------------------------------------------
	public Achievement.sReward GetReward(string rewardID)
	{
		//Go through all the adventures to search for the reward with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				foreach(Achievement.sReward reward in achievement.Rewards)
				{
					if(reward.m_RewardName == rewardID)
						return reward;
				}
			}
		}
		
		// A missed lookup returns a new default sReward rather than null, unlike
		// FindNextIncompleteAchievementReward.
		return new Achievement.sReward();
	}	
	
	//-----------------------------------------------------------
	public bool IsReward(string objectName)
	{
		//Go through all the adventures to search for the reward with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{		
			foreach(Achievement achievement in sd.Values)
			{
				foreach(Achievement.sReward reward in achievement.Rewards)
				{
					if(reward.m_RewardName == objectName)
						return true;
				}
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------
	public bool IsRewardEarned(string rewardName)
	{
		//Go through all the adventures to search for the reward with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				foreach(Achievement.sReward reward in achievement.Rewards)
				{
					// The first achievement listing the reward decides the answer, and the result
					// is that achievement's completion state.
					if(reward.m_RewardName == rewardName)
						return achievement.IsCompleted;
				}
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------
	public bool IsAchievementCompleted(string achievementName)
	{
		//Go through all the adventures to search for the achievement with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				// Finds the first achievement with this name in dictionary order; an unknown name
				// reports not completed.
				if(achievement.Name == achievementName)
					return achievement.IsCompleted;
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------
	public bool IsAchievementLocked(string achievementName)
	{
		//Go through all the adventures to search for the achievement with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				// An unknown name reports false, that is, not locked.
				if(achievement.Name == achievementName)
					return achievement.IsLocked;
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------
	public bool IsRewardOfAchievement(string rewardName, string achievementName)
	{
		//Go through all the adventures to search for the reward with the right name
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{		
			foreach(Achievement achievement in sd.Values)
			{

				foreach(Achievement.sReward reward in achievement.Rewards)
				{
					// Both names must match on the same achievement for true.
					if(reward.m_RewardName == rewardName && achievement.Name == achievementName)
						return true;
				}
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------
	//Reset all achievements
	public void ResetAchievements()
	{
		foreach(SortedDictionary<string, Achievement> sd in m_Achievements.Values)
		{
			foreach(Achievement achievement in sd.Values)
			{
				// What is cleared depends on Achievement.Reset; this method only walks every
				// category.
				achievement.Reset();
			}
		}
	}
	
	//-----------------------------------------------------------
	public void ResetAchievements(string dictionaryKey)
	{
		// An unknown key leaves everything unchanged.
		if(m_Achievements.ContainsKey(dictionaryKey))
		{
			foreach(Achievement achievement in m_Achievements[dictionaryKey].Values)
			{
				achievement.Reset();
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	//------------------------------------ Protected Methods ---------------------------------------------------
	//--------------------------------------------------------------------------------------------------------
	
	//-----------------------------------------------------------
	private void LoadAchievements()
	{
		//Load the information from a file
		TextAsset txtAsset = Resources.Load(XML_PATH) as TextAsset;
		// A missing resource logs and leaves the table empty, so every lookup then finds nothing.
		if(txtAsset == null)
		{
			Debug.LogError("**** AchievementManager, LoadAchievements : The path of the achievement XML doesn't exist.");
			return;
		}
		
		// The resource text is parsed into a SecurityElement tree; the loop below casts each
		// category node to SecurityElement.
		var securityParser = new Mono.Xml.SecurityParser();
		securityParser.LoadXml(txtAsset.text);
		var document = securityParser.ToXml();
		
		//Parse the file
		ArrayList categories_node = document.GetElementsByTagName(ACHIEVEMENT_CATEGORIES_ELEMENT);
		if(categories_node != null)
		{
			//Go thought all the category, to find all achievements
			foreach(System.Security.SecurityElement category in categories_node)
			{
				
				// A category without a name stops the whole load: categories already added stay,
				// and later ones are never read.
				if(!category.Attributes.ContainsKey(NAME_GENERIC_ATTRIBUTE))
				{
					Debug.LogError("**** AchievementManager, LoadAchievements : Each achievement category needs a name");
					return;
				}
				
				string categoryName = category.Attribute(NAME_GENERIC_ATTRIBUTE);
				// Dictionary.Add throws if two categories share a name.
				m_Achievements.Add(categoryName, new SortedDictionary<string, Achievement>());

				ArrayList achievements = category.GetElementsByTagName(ACHIEVEMENT_ELEMENT);		
				LoadAchievementElements(categoryName, achievements);
			}
		}
	}
	
	//-----------------------------------------------------------
	private void LoadAchievementElements(string category, ArrayList achievements)
	{
		if(achievements != null)
		{
			foreach(System.Security.SecurityElement achievement_node in achievements)
			{								
				// Type.GetType with a name that has no assembly qualifier searches only the
				// calling assembly and mscorlib.
				System.Type achievementType = System.Type.GetType(ACHIEVEMENT_ELEMENT);
				if(achievement_node.Attributes != null 
					&& achievement_node.Attributes.ContainsKey(CLASS_TYPE_GENERIC_ATTRIBUTE))
				{
					// The classType value must be a name Type.GetType can resolve; otherwise the
					// element is logged and skipped.
					achievementType = System.Type.GetType(achievement_node.Attribute(CLASS_TYPE_GENERIC_ATTRIBUTE));

					if(achievementType == null)
					{
						Debug.LogError("Achievement of type : " + achievement_node.Attribute(CLASS_TYPE_GENERIC_ATTRIBUTE) 
						               + " could not be instantiated");
						continue;
					}
				}
				
				// The type must have a constructor taking the SecurityElement. When names repeat
				// within a category, the first achievement is kept and later ones are logged and
				// skipped.
				var newAchievement = Activator.CreateInstance(achievementType, achievement_node) as Achievement;				
				if(m_Achievements[category].ContainsKey(newAchievement.Name))
				{
					Debug.LogError("**** AchievementManager, LoadAchievementElements: Two achievements have the same name : " + newAchievement.Name);
					continue;
				}
				
				m_Achievements[category].Add(newAchievement.Name, newAchievement);				
			}
		}	
	}

	//--------------------------------------------------------------------------------------------------------
	//------------------------------------ Private Methods -----------------------------------------------------
	//--------------------------------------------------------------------------------------------------------
	private const string PROGRESSION_THRESHOLDS_KEY = "TreetopProgressionThresholds";
	/// <summary>
	/// Stays null until ProgressionThresholds or GetProgressionState first needs it.
	/// </summary>
	private List<int> m_ProgressionThresholds;

	public IList<int> ProgressionThresholds
	{
		get
		{
			if (m_ProgressionThresholds == null)
				LoadProgressionThresholds();
			// Callers get a read-only view, so the loaded values cannot be changed through this
			// property.
			return m_ProgressionThresholds.AsReadOnly();
		}
	}

	/// <summary>
	/// Must run before high score queries reflect saved data; calling it again reloads and discards
	/// unsaved in-memory scores.
	/// </summary>
	public void Initialize()
	{
		LoadHighScores();
	}

	public Achievement FindNextIncompleteAchievement(eCharacterId characterId)
	{
		Achievement achievement = null;
		// The category is the character id turned into an asset name, so XML category names must
		// be written in that form.
		string category = characterId.ToString().EnumToAssetName();
		achievement = FindNextIncompleteAchievement(category);
		return achievement;
	}

	public Achievement FindLastCompletedAchievement(eCharacterId characterId)
	{
		string category = characterId.ToString().EnumToAssetName();

		if (m_Achievements != null && m_Achievements.ContainsKey(category))
		{
			// The list follows the dictionary's sorted-name order.
			List<Achievement> achievements = new List<Achievement>(m_Achievements[category].Values);

			// If the last achievement is completed it is returned at once. Otherwise the scan
			// returns the completed achievement just before the first incomplete one: for [C, C,
			// I, I] it returns index 1, and with no completed achievement it returns null.
			if (achievements[(achievements.Count - 1)].IsCompleted == true)
				return achievements[(achievements.Count - 1)];

			for (int achievementIndex = 1; achievementIndex < achievements.Count; achievementIndex++)
			{
				Achievement achievement = achievements[achievementIndex];

				if (achievement.IsCompleted == false &&
					achievements[achievementIndex - 1].IsCompleted == true)
					return achievements[achievementIndex - 1];
			}
		}

		return null;
	}

	public void CompleteAchievement(Achievement achievement, eCharacterId characterId, int petals, int embersCollected, bool endOfRunBonus, List<Trophy> trophies, bool isFTUX = false)
	{
		if (achievement != null)
			achievement.IsCompleted = true;

		// Example: a stored 120 with 150 petals makes the previous score 120 and the high score
		// 150, then saves; 100 petals changes and saves nothing.
		if (m_HighScores.ContainsKey(characterId) )
		{
			if ( petals > m_HighScores[characterId] )
			{
				m_PreviousHighScores[characterId] = m_HighScores[characterId];
				m_HighScores[characterId] = petals;
				SaveHighScores();
			}
		}
		else
		{
			// A character with no entry yet, possible before Initialize, starts with previous
			// score 0 and the run's petals.
			m_PreviousHighScores.Add(characterId, 0);
			m_HighScores.Add(characterId, petals);
			SaveHighScores();
		}

		if (trophies != null)
		{
			// Only the null test on trophies matters here; the list's contents are not read.
			TrophyManager.Instance.OnRunCompleted();
		}

		if (endOfRunBonus)
		{
			// Players who have not completed the new FTUX get a bonus computed from their
			// collected embers; others get the "RunCompleteBonus" configuration value, with 0
			// passed as the default.
			if ( SaveManager.Instance.HasCompletedNewFtux == false )
			{ 
				// Give FTUX players more usable Sparks
				embersCollected += PayoffController.FtuxRunCompleteBonusAmount(embersCollected);
			}
			else
			{
				embersCollected += ConfigurationManager.Instance.GetIntValue("RunCompleteBonus", 0);
			}
		}

		// The message depends only on the isFTUX argument, not on the HasCompletedNewFtux check
		// above.
		string currencyMessage = isFTUX ? COMPLETE_ACHIEVEMENT_CURRENCY_MESSAGE_FTUX : COMPLETE_ACHIEVEMENT_CURRENCY_MESSAGE;

		// The bonus is added before embers are granted, and PostRun comes last, after the high
		// score is already saved.
		EmberManager.Instance.GiveEmbers(currencyMessage, embersCollected);
		StableDataManager.Instance.PostRun(characterId);
	}

	public int GetNbRewardsEarned()
	{
		int nbEarned = 0;
		// Sums over every character in eCharacterId.ALL, so each must have a category or the
		// per-character overload throws.
		foreach (eCharacterId characterId in eCharacterId.ALL)
			nbEarned += GetNbRewardsEarned(characterId);
		return nbEarned;
	}

	public int GetNbRewardsEarned(eCharacterId characterId)
	{
		int nbEarned = 0;
		string category = characterId.ToString().EnumToAssetName();
		// The dictionary indexer throws KeyNotFoundException when the character has no category.
		var achievementList = m_Achievements[category];
		foreach (Achievement achievement in achievementList.Values)
			if (achievement.IsCompleted)
				nbEarned++;
		return nbEarned;
	}

	public int GetTotalNbRewards()
	{
		int nbTotal = 0;
		foreach (eCharacterId characterId in eCharacterId.ALL)
			nbTotal += GetTotalNbRewards(characterId);
		return nbTotal;
	}

	public int GetTotalNbRewards(eCharacterId characterId)
	{
		string category = characterId.ToString().EnumToAssetName();
		var achievementList = m_Achievements[category];
		// Counts every achievement in the category, locked and repeatable ones included.
		return achievementList.Values.Count;
	}

	public float GetCompletionRatio()
	{
		// With no achievements at all this is 0f/0f, which gives NaN.
		return (float)GetNbRewardsEarned() / (float)GetTotalNbRewards();
	}

	public bool AreAllAchievementsEarned()
	{
		foreach (eCharacterId characterId in eCharacterId.ALL)
		{
			if (!AreAllAchievementsEarned(characterId) )
				return false;
		}
		return true;
	}

	public bool AreAllAchievementsEarned(eCharacterId characterId)
	{
		// FindNextIncompleteAchievement skips locked achievements, so a category whose only
		// incomplete achievements are locked counts as all earned.
		return FindNextIncompleteAchievement(characterId) == null ? true : false;
	}

	public int GetProgressionState()
	{
		if (m_ProgressionThresholds == null)
			LoadProgressionThresholds();

		int rewardsNb = AchievementManager.Instance.GetNbRewardsEarned();
		for (int i = 0; i < m_ProgressionThresholds.Count; i++)
		{
			// Returns the index of the first threshold the count is below. With thresholds [5, 10,
			// 20], 7 completed gives 1, 25 gives 3, and an empty list always gives 0.
			if (rewardsNb < m_ProgressionThresholds[i])
			{
				return i;
			}
		}
		return m_ProgressionThresholds.Count;
	}

	public int GetHighScore(eCharacterId characterId)
	{
		// Characters without an entry report 0.
		if (m_HighScores.ContainsKey(characterId))
			return m_HighScores[characterId];
		return 0;
	}

	public int GetPreviousHighScore(eCharacterId characterId)
	{
		if (m_PreviousHighScores.ContainsKey(characterId))
			return m_PreviousHighScores[characterId];
		return 0;
	}

	public List<Achievement> GetAllAchievementsForCharacter(eCharacterId characterId)
	{
		string category = characterId.ToString().EnumToAssetName();
		// A character without a category makes GetAchievements return null here.
		return new List<Achievement>(GetAchievements(category).Values);
	}

	public bool IsRewardEarned(string achievementCategory, string rewardName)
	{
		List<Achievement> achievements = new List<Achievement>(GetAchievements(achievementCategory).Values);
		
		foreach(Achievement achievement in achievements)
		{			
			foreach(Achievement.sReward reward in achievement.Rewards)
			{
				if(reward.m_RewardName == rewardName)
					return achievement.IsCompleted;
			}
		}
		
		return false;
	}

	public void Reset()
	{
		// Clears achievement state and saved high scores; LoadHighScores then finds no data and
		// sets every character to 0 in both tables.
		ResetAchievements();
		m_HighScores.Clear();
		SaveManager.Instance.Remove(HIGH_SCORE_KEY);
		LoadHighScores();
	}

	private void LoadHighScores()
	{
		m_HighScores.Clear();
		m_PreviousHighScores.Clear();
		
		// An empty or undecodable save, or one that is not a JSON object, takes the else branch
		// and zeroes every character.
		Hashtable loadedData = SaveManager.Instance.Load(HIGH_SCORE_KEY, string.Empty).jsonDecode() as Hashtable;
		if (loadedData != null)
		{
			for (int i=0; i<eCharacterId.ALL.Count; i++)
			{
				// Characters found in the save get a high score but no previous-score entry, so
				// GetPreviousHighScore reports 0 for them until CompleteAchievement sets one.
				if (loadedData.ContainsKey(eCharacterId.ALL[i].ToString()))
				{
					// Convert.ToInt32 accepts whatever numeric type the JSON decoder produced for
					// the value.
					m_HighScores.Add(eCharacterId.ALL[i], Convert.ToInt32(loadedData[eCharacterId.ALL[i].ToString()]));
				}
				else
				{
					m_HighScores.Add(eCharacterId.ALL[i], 0);
					m_PreviousHighScores.Add(eCharacterId.ALL[i], 0);
				}
			}
		}
		else
		{
			for (int i=0; i<eCharacterId.ALL.Count; i++)
			{
				m_HighScores.Add(eCharacterId.ALL[i], 0);
				m_PreviousHighScores.Add(eCharacterId.ALL[i], 0);
			}
		}
	}

	private void SaveHighScores()
	{
		Hashtable saveData = new Hashtable();

		foreach(KeyValuePair<eCharacterId, int> highScore in m_HighScores)
		{
			// Keys are the enum names, the same strings LoadHighScores looks up.
			saveData.Add(highScore.Key.ToString(), highScore.Value);
		}

		SaveManager.Instance.Save(HIGH_SCORE_KEY, saveData.jsonEncode());
	}

	private void LoadProgressionThresholds()
	{
		if (m_ProgressionThresholds == null)
		{
			m_ProgressionThresholds = new List<int>();
			// A configuration value that is not an ArrayList leaves the list empty, and
			// GetProgressionState then returns 0.
			object configValue = GenericFunctions.GetConfigurationArrayList(PROGRESSION_THRESHOLDS_KEY);
			if (configValue is ArrayList)
			{
				foreach (object threshold in configValue as ArrayList)
				{
					m_ProgressionThresholds.Add(Convert.ToInt32(threshold));
				}
			}
		}
	}

	/// <summary>
	/// Message names passed to EmberManager.GiveEmbers in CompleteAchievement; the FTUX one is
	/// chosen by its isFTUX argument.
	/// </summary>
	private const string COMPLETE_ACHIEVEMENT_CURRENCY_MESSAGE = "CompletedRun";
	private const string COMPLETE_ACHIEVEMENT_CURRENCY_MESSAGE_FTUX = "CompletedRunFtux";
}
