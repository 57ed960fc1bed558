/*
 * Describes one ride: the character, the order in which biomes are met, optional looping segments,
 * the petal goal and the achievement being worked toward. A definition authored as an asset is
 * prepared with the public Initialize, which converts its serialized strings into biome ids and
 * segments. CreateRide builds a runtime instance and fills it through the protected Initialize,
 * which queries the achievement, save and configuration managers. Three static caches are loaded
 * lazily from configuration on first use and shared by all instances: the default biome order, the
 * character-to-biome map and the petal goal progression. The biome order is the default order
 * rotated so that it begins at the character's biome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds information about a specific instatance of a ride.
/// </summary>
[ CreateAssetMenu( fileName = "RideDefinition", menuName = "ScriptableObjects/RideDefinition/RideDefinition", order = 0 ) ]
public class RideDefinition : ScriptableObject {
    /// <summary>
    /// These keys are looked up through GenericFunctions or ConfigurationManager. The first three
    /// return lists, and the FTUX key returns a single integer.
    /// </summary>
    private const string CONFIG_KEY_PETAL_GOAL_PROGRESSION = "PetalGoalProgression";
    private const string CONFIG_KEY_BIOME_ENCOUNTER_ORDER = "LoopingBiomeEncounterOrder";
    private const string CONFIG_KEY_CHARACTER_BIOME = "CharacterStartingBiome";
    private const string CONFIG_KEY_FTUX_PETAL_GOAL = "FtuxPetalGoal";
    /// <summary>
    /// Fallback goal, used when no configured goal applies.
    /// </summary>
    private const int DEFAULT_GOAL_COUNT = 200;

    /// <summary>
    /// Patterns an achievement name.
    /// </summary>
    private const string ACHIEVEMENT_NAME_FORMAT = "{0}_0{1}";

    /// <summary>
    /// The save key for persisting the user version.
    /// </summary>
    private const string SAVE_KEY_USER_TAG = "UserVersionTag";

    /// <summary>
    /// Separates the character and biome in each entry of the character-biome configuration list.
    /// </summary>
    private static readonly char[] CHARACTER_BIOME_SEPARATOR = new char[] { ':' };
    public static readonly eBiomeId STARTING_BIOME = eBiomeId.EVERBLOOM_WOODS;

    /// <summary>
    /// Determines whether or not the current ride is the FTUX.  If true the ride is the FTUX.
    /// </summary>
    [ SerializeField ]
    private bool m_IsFTUX = false;
    public bool IsFTUX { get { return m_IsFTUX; } }

    [ Header( "Biome Values" ) ]
    [ SerializeField ]
    private bool m_ShowIntroBiome = false;
    public bool ShowIntroBiome { get { return m_ShowIntroBiome; } }

    /// <summary>
    /// Shared by all instances. It stays null until PopulateBiomeEncounterOrder runs.
    /// </summary>
    private static List<eBiomeId> m_DefaultBiomeEncounterOrder = null;
    private List<eBiomeId> m_BiomeEncounterOrder = new List<eBiomeId>();
    /// <summary>
    /// Callers get a read-only wrapper, so they cannot edit the ride's order through this property.
    /// </summary>
    public IList<eBiomeId> BiomeEncounterOrder { get { return m_BiomeEncounterOrder.AsReadOnly(); } }

    [ HideInInspector ]
    [ SerializeField ]
    private List<string> m_SegmentEncounterLoopString = new List<string>();

    /// <summary>
    /// Set to null by Initialize when no segment names are serialized.
    /// </summary>
    private List<Segment> m_SegmentEncounterLoop;
    public List<Segment> LoopingSegments { get { return m_SegmentEncounterLoop; } set { m_SegmentEncounterLoop = value; } }

    private Achievement m_Achievement;
    public Achievement Achievement { get { return m_Achievement; } }

    private int m_StartHighScore = 0;
    public int StartHighScore { get { return m_StartHighScore; } }

    private bool m_IsEndless = false;
    public bool IsEndless { get { return m_IsEndless; } }

    /// <summary>
    /// Initalization of the character
    /// </summary>
    [ Header( "Character Info" ) ]
    [ TypeSafeEnum( typeof( eCharacterId ) ) ]
    [ SerializeField ]
    private string m_CharacterId = (string)eCharacterId.LILY;
    /// <summary>
    /// The id is stored as a string so it can be serialized, and is converted back on each read.
    /// </summary>
    public eCharacterId CharacterId { get { return (eCharacterId) m_CharacterId; } }

    [ SerializeField ]
    private CharacterData m_CharacterData = new CharacterData();
    public CharacterData CharacterData { get { return m_CharacterData; } }

    [ Header( "Ride Values" ) ]
    [ SerializeField ]
    private int m_PetalGoal = DEFAULT_GOAL_COUNT;
    public int PetalGoal { get { return m_PetalGoal; } }

    [ SerializeField ]
    private bool m_ShowPayoff = true;
    public bool ShowPayoff { get { return m_ShowPayoff; } }

    private int m_InsertCoinsShowCount = 0;
    public int InsertCoinsShowCount { get { return m_InsertCoinsShowCount; } set { m_InsertCoinsShowCount = value; } }

    /// <summary>
    /// Only CreateRide(currRide, true) changes this value, so a fresh ride starts at 0.
    /// </summary>
    private int m_RetryCounter = 0;
    public int RetryCounter { get { return m_RetryCounter; } }

    /// <summary>
    /// Create a ride based on the current ride definition.
    /// </summary>
    public static RideDefinition CreateRide( RideDefinition currRide, bool isRetry = false )
    {
        // Carries over only the character id and data. The other options take their defaults, so
        // the achievement, FTUX state and goals are looked up again.
        RideDefinition returnValue = RideDefinition.CreateRide( (eCharacterId)currRide.m_CharacterId, currRide.m_CharacterData );

        if ( isRetry )
        {
            // Retries chain: copying a ride whose counter is 2 gives a counter of 3. Without
            // isRetry, the counter resets to 0.
            returnValue.m_RetryCounter = currRide.m_RetryCounter + 1;
        }

        return returnValue;
    }

    [ TypeSafeEnum( typeof( eBiomeId ) ) ]
    [ SerializeField ]
    private List<string> m_BiomeEncounterOrderString = new List<string>();

    public static RideDefinition CreateRide( eCharacterId characterId, CharacterData characterData, List<eBiomeId> biomeEncounterOrder = null, bool showPayoff = true, bool showIntroBiome = true, bool getAchievement = true, bool setFtux = true ) {
        // Built with CreateInstance, so the ride exists only at runtime and is not an asset.
        RideDefinition returnValue = RideDefinition.CreateInstance<RideDefinition>();
        returnValue.Initialize( characterId, characterData, biomeEncounterOrder, showPayoff, showIntroBiome, getAchievement, setFtux );

        return returnValue;
    }

    public static int GetPetalGoal( int nbRewardsEarned ) {
        PopulatePetalGoalProgression();

        // Clamps the reward count into the progression. With 5 entries, 7 rewards read index 4,
        // and a negative count reads index 0.
        return m_PetalGoalProgression[ Mathf.Min( m_PetalGoalProgression.Count - 1, Mathf.Max( nbRewardsEarned, 0 ) ) ];
    }

    /// <summary>
    /// Initalize the definition for the current ride.
    /// </summary>
    public void Initialize() {
        // Setup path for a definition authored in the inspector, as opposed to one built through
        // CreateRide.
        m_CharacterData.Initialize( CharacterId );

        m_BiomeEncounterOrder.Clear();

        // Rebuilt from the serialized strings on every call, so repeated calls don't duplicate
        // entries.
        foreach ( string currBiome in m_BiomeEncounterOrderString ) {
            m_BiomeEncounterOrder.Add( (eBiomeId)currBiome );
        }

        // The configured order is used only when the asset lists no biomes.
        if ( m_BiomeEncounterOrder == null || m_BiomeEncounterOrder.Count == 0 ) {
            // Setup biome encounter
            RideDefinition.PopulateBiomeEncounterOrder();
            RideDefinition.PopulateCharacterBiomeAssociation();
            SetBiomeEncounterOrder( CharacterId );
        }

        // Convert Segment strings to Segments
        if ( m_SegmentEncounterLoopString.Count == 0 ) {
            m_SegmentEncounterLoop = null;
            return;
        }

        if ( m_SegmentEncounterLoop == null ) {
            m_SegmentEncounterLoop = new List<Segment>();
        }

        // The existing list is reused, so it is cleared before refilling.
        m_SegmentEncounterLoop.Clear();

        foreach ( string segmentName in m_SegmentEncounterLoopString ) {
            // Names with no matching segment are skipped with a warning, so the list can end up
            // shorter than the names.
            Segment currSegment = SegmentManager.Instance.GetSegment( segmentName );

            if ( currSegment != null ) {
                m_SegmentEncounterLoop.Add( currSegment );
            } else {
                Debug.LogWarning( "Ride Definition Segment Encounter Loop: '" + segmentName + "' doesn't exist" );
            }
        }
    }

    /// <summary>
    /// The achievement must be looked up before the goals are computed, because GetNextPetalGoal
    /// chooses its case based on m_Achievement.
    /// </summary>
    protected void Initialize( eCharacterId characterId, CharacterData characterData, List<eBiomeId> biomeEncounterOrder = null, bool showPayoff = true, bool showIntroBiome = true, bool getAchievement = true, bool setFtux = true ) {
        m_ShowIntroBiome = showIntroBiome;
        m_CharacterId = (string)characterId;
        m_CharacterData = characterData;
        m_ShowPayoff = showPayoff;

        if ( getAchievement ) {
            // When no incomplete achievement remains, the ride is marked endless.
            m_Achievement = AchievementManager.Instance.FindNextIncompleteAchievement( CharacterId );
            if ( m_Achievement == null ) {
                m_IsEndless = true;
            }
        }

        if ( setFtux ) {
            // Depends only on whether the save records the new FTUX as completed.
            SetFtux();
        }

        if ( !AchievementManager.Instance.AreAllAchievementsEarned( CharacterId ) ) {
            // m_PetalGoal is replaced only at the end of Initialize, so this ride's goal is
            // computed here directly.
            m_StartHighScore = GetNextPetalGoal();
        } else {
            // Once every achievement is earned, the ride starts from the stored high score
            // instead.
            m_StartHighScore = AchievementManager.Instance.GetHighScore( CharacterId );
        }

        if ( biomeEncounterOrder == null ) {
            // Setup biome encounter
            RideDefinition.PopulateBiomeEncounterOrder();
            RideDefinition.PopulateCharacterBiomeAssociation();
            SetBiomeEncounterOrder( characterId );
        } else {
            // The caller's list instance is stored as given, not copied.
            m_BiomeEncounterOrder = biomeEncounterOrder;
        }

        // Computed after the biome setup. It uses the same achievement state as the start score
        // above.
        m_PetalGoal = GetNextPetalGoal();
    }

    /// <summary>
    /// Chooses the goal in three cases. Before the FTUX is completed, it uses the configured FTUX
    /// goal. With no achievement or an empty progression, it uses the high score. Otherwise it
    /// reads the progression at the reward count, capped at the last entry. For example, [100, 200,
    /// 300] with 5 rewards earned gives 300.
    /// </summary>
    protected int GetNextPetalGoal() {
        RideDefinition.PopulatePetalGoalProgression();

        int nextPetalGoal = DEFAULT_GOAL_COUNT;

        if ( !SaveManager.Instance.HasCompletedNewFtux ) {
            nextPetalGoal = ConfigurationManager.Instance.GetIntValue( CONFIG_KEY_FTUX_PETAL_GOAL, DEFAULT_GOAL_COUNT );
        } else if ( m_Achievement == null || m_PetalGoalProgression.Count == 0 ) {
            nextPetalGoal = AchievementManager.Instance.GetHighScore( CharacterId );
        } else {
            int nbRewardsEarned = AchievementManager.Instance.GetNbRewardsEarned( CharacterId );

            nextPetalGoal = m_PetalGoalProgression[ Mathf.Min( m_PetalGoalProgression.Count - 1, nbRewardsEarned ) ];
        }

        return nextPetalGoal;
    }

    private static void PopulateBiomeEncounterOrder() {
        // Loads only once. If the configuration value is not an ArrayList, an empty list is cached
        // and the load is not retried.
        if ( m_DefaultBiomeEncounterOrder == null ) {
            m_DefaultBiomeEncounterOrder = new List<eBiomeId>();
            object value = GenericFunctions.GetConfigurationArrayList( CONFIG_KEY_BIOME_ENCOUNTER_ORDER, null );
            if ( value is ArrayList ) {
                foreach ( object obj in ( value as ArrayList ) ) {
                    m_DefaultBiomeEncounterOrder.Add( (eBiomeId)(string)obj );
                }
            }
        }
    }

    private static Dictionary<eCharacterId, eBiomeId> m_CharacterBiomeAssociation = null;
    private static void PopulateCharacterBiomeAssociation() {
        if ( m_CharacterBiomeAssociation == null ) {
            m_CharacterBiomeAssociation = new Dictionary<eCharacterId, eBiomeId>();
            object value = GenericFunctions.GetConfigurationArrayList( CONFIG_KEY_CHARACTER_BIOME, null );
            if ( value is ArrayList ) {
                foreach ( object obj in ( value as ArrayList ) ) {
                    // Each entry is split on ':' with empty parts dropped, and both parts are
                    // trimmed. Entries with fewer than two parts are skipped.
                    string[] stringArray = obj.ToString().Split( CHARACTER_BIOME_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries );

                    if ( stringArray.Length > 1 ) {
                        eCharacterId characterKey = (eCharacterId)stringArray[ 0 ].Trim();
                        eBiomeId biomeValue = (eBiomeId)stringArray[ 1 ].Trim();

                        // If a character appears more than once, the first entry wins.
                        if ( !m_CharacterBiomeAssociation.ContainsKey( characterKey ) ) {
                            m_CharacterBiomeAssociation.Add( characterKey, biomeValue );
                        }
                    }
                }
            }
        }
    }

    private static List<int> m_PetalGoalProgression = null;
    /// <summary>
    /// Loads once, converting each configured value with Convert.ToInt32.
    /// </summary>
    private static void PopulatePetalGoalProgression() {
        if ( m_PetalGoalProgression == null ) {
            m_PetalGoalProgression = new List<int>();
            object value = GenericFunctions.GetConfigurationArrayList( CONFIG_KEY_PETAL_GOAL_PROGRESSION, null );
            if ( value is ArrayList ) {
                foreach ( object obj in ( value as ArrayList ) ) {
                    m_PetalGoalProgression.Add( System.Convert.ToInt32( obj ) );
                }
            }
        }
    }

    /// <summary>
    /// Marks the ride as the FTUX while the save has not recorded the new FTUX as completed.
    /// </summary>
    private void SetFtux() {
        if ( !SaveManager.Instance.HasCompletedNewFtux ) {
            m_IsFTUX = true;
        }
        else {
            m_IsFTUX = false;
        }
    }

    /// <summary>
    /// Rotates the default order to start at the character's biome. For example, [A, B, C, D] with
    /// starting biome C becomes [C, D, A, B]. If the character is mapped but its biome is not in
    /// the default list, the current order is left unchanged.
    /// </summary>
    private void SetBiomeEncounterOrder( eCharacterId characterId ) {
        if ( m_CharacterBiomeAssociation.ContainsKey( characterId ) ) {
            eBiomeId startingBiome = m_CharacterBiomeAssociation[ characterId ];
            int indexOfBiome = m_DefaultBiomeEncounterOrder.FindIndex( ( eBiomeId x ) => { return ( x == startingBiome ); } );
            if ( indexOfBiome >= 0 ) {
                m_BiomeEncounterOrder = new List<eBiomeId>();

                for ( int i = 0; i < m_DefaultBiomeEncounterOrder.Count; i++ ) {
                    int currIndex = ( indexOfBiome + i ) % m_DefaultBiomeEncounterOrder.Count;
                    m_BiomeEncounterOrder.Add( m_DefaultBiomeEncounterOrder[ currIndex ] );
                }
            }
        }
        else {
            // A character with no mapping gets a copy of the default order, so changes to the
            // ride's list never reach the shared cache.
            m_BiomeEncounterOrder = new List<eBiomeId>( m_DefaultBiomeEncounterOrder );
        }
    }
}
