/*
 * Counts gameplay events for the current run and keeps lifetime totals per brush, collectible,
 * obstacle, segment, biome and character. The private handlers fill the `_Run` dictionaries as
 * their matching events arrive, and `Save` folds those into the `_Total` dictionaries, writes the
 * totals and clears the run data. Totals are stored as one JSON-encoded `Hashtable` under a single
 * key. That key goes through `SaveManager` while the application is playing, otherwise through an
 * `EncryptedSaveFile` or `EncryptedPlayerPrefs`, and the constructor loads from the same place. A
 * lazily created single instance owns all this state, and it loads saved totals before it
 * registers for events. `ObstacleStatistic` and `RunStatistic` extend `SingularStatistic` with
 * counters that can be combined, serialized and read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrophySystem
{
    public class GameStatistics
    {
        /// <summary>
        /// Builds obstacle keys from the first two event arguments, so arguments "Rock" and 3 give
        /// the key "Rock_3".
        /// </summary>
        public const string OBSTACLE_ID_FORMAT = "{0}_{1}";

        /// <summary>
        /// Single storage key under which the whole statistics blob is loaded and saved; the six
        /// keys below name sections inside that blob, not separate stored values.
        /// </summary>
        private const string SAVE_KEY_GAME_STATISTICS = "GameStatistics";
        private const string SAVE_KEY_SPEED_BURSTS    = "Stat_SpeedBursts";
        private const string SAVE_KEY_COLLECTIBLES    = "Stat_Collectibles";
        private const string SAVE_KEY_OBSTACLES       = "Stat_Obstacles";
        private const string SAVE_KEY_SEGMENTS        = "Stat_Segments";
        private const string SAVE_KEY_BIOMES          = "Stat_Biomes";
        private const string SAVE_KEY_RUNS            = "Stat_Runs";

        /// <summary>
        /// Raised after every handled event, including events whose arguments were too short to
        /// record anything.
        /// </summary>
        public event Action OnEventRegistered
        {
            add { m_OnEventRegistered += value; }
            remove { m_OnEventRegistered -= value; }
        }

        /// <summary>
        /// Each getter returns the live dictionary rather than a copy, so a caller that changes it
        /// changes the stored statistics.
        /// </summary>
        public Dictionary<eBrushId, int> SpeedBursts_Run
        {
            get { return m_SpeedBursts_Run; }
        }
        public Dictionary<eBrushId, int> SpeedBursts_Total
        {
            get { return m_SpeedBursts_Total; }
        }
        public Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> Collectibles_Run
        {
            get { return m_Collectibles_Run; }
        }
        public Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> Collectibles_Total
        {
            get { return m_Collectibles_Total; }
        }
        public Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>> ObstacleStats_Run
        {
            get { return m_ObstacleStats_Run; }
        }
        public Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>> ObstacleStats_Total
        {
            get { return m_ObstacleStats_Total; }
        }
        public Dictionary<string, int> SegmentsCompleted_Run
        {
            get { return m_SegmentsCompleted_Run; }
        }
        public Dictionary<string, int> SegmentsCompleted_Total
        {
            get { return m_SegmentsCompleted_Total; }
        }
        public Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>> BiomeStats_Run
        {
            get { return m_BiomeStats_Run; }
        }
        public Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>> BiomeStats_Total
        {
            get { return m_BiomeStats_Total; }
        }
        /// <summary>
        /// Has no run counterpart, because `OnRunCompleted` writes straight into the totals.
        /// </summary>
        public Dictionary<eCharacterId, RunStatistic> RunStats_Total
        {
            get { return m_RunStats_Total; }
        }

        /// <summary>
        /// Run dictionaries hold counts since the last `Save` or `ResetRunValues`; the totals grow
        /// only through `Save`, `Deserialize` and `RewardReturningUserTrophies`.
        /// </summary>
        protected Dictionary<eBrushId, int>                                          m_SpeedBursts_Run      = new Dictionary<eBrushId, int>();
        protected Dictionary<eBrushId, int>                                          m_SpeedBursts_Total    = new Dictionary<eBrushId, int>();
        protected Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> m_Collectibles_Run    = new Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>>();
        protected Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> m_Collectibles_Total  = new Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>>();
        protected Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>>     m_ObstacleStats_Run    = new Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>>();
        protected Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>>     m_ObstacleStats_Total  = new Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>>();
        protected Dictionary<string, int>                                             m_SegmentsCompleted_Run   = new Dictionary<string, int>();
        protected Dictionary<string, int>                                             m_SegmentsCompleted_Total = new Dictionary<string, int>();
        protected Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>>      m_BiomeStats_Run   = new Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>>();
        protected Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>>      m_BiomeStats_Total = new Dictionary<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>>();
        protected Dictionary<eCharacterId, RunStatistic>                              m_RunStats_Total   = new Dictionary<eCharacterId, RunStatistic>();
        /// <summary>
        /// Obstacle and chasm hits since the last biome completion; `OnBiomeCompleted` reads it and
        /// resets it to 0.
        /// </summary>
        protected int                                                                 m_CurrentBiomeObstacleHit;

        /// <summary>
        /// Backing delegate for `OnEventRegistered`; it stays null until a listener subscribes,
        /// which `HandleOnEventRegistered` checks.
        /// </summary>
        protected Action m_OnEventRegistered;

        /// <summary>
        /// Sole instance, built by `CreateInstance` and dropped by `Kill`.
        /// </summary>
        private static GameStatistics m_Instance = null;

        /// <summary>
        /// Storage used outside play mode when one is given; `Serialize` picks its destination with
        /// the same three-way choice as the constructor.
        /// </summary>
        private EncryptedSaveFile m_EncryptedSaveFile;

        /// <summary>
        /// Chooses the load source in a fixed order: `SaveManager` in play mode, then the given
        /// save file, then `EncryptedPlayerPrefs`.
        /// </summary>
        private GameStatistics(EncryptedSaveFile encryptedSaveFile)
        {
            m_EncryptedSaveFile = encryptedSaveFile;

            string serialization = string.Empty;
            if (Application.isPlaying)
            {
                // Registers the statistics key with `SaveManager` before the first load of it.
                SaveManager.Instance.AddCloudKey(SAVE_KEY_GAME_STATISTICS, true);
                serialization = SaveManager.Instance.Load(SAVE_KEY_GAME_STATISTICS, string.Empty);
            }
            else if (m_EncryptedSaveFile != null)
            {
                serialization = m_EncryptedSaveFile.Load(SAVE_KEY_GAME_STATISTICS, string.Empty);
            }
            else
            {
                serialization = EncryptedPlayerPrefs.GetValue(SAVE_KEY_GAME_STATISTICS);
            }

            // The totals are still empty at this point, so after `Deserialize` they hold exactly
            // the saved values.
            Deserialize(serialization);

            // Events are registered only after the saved totals are loaded; each of the nine
            // events has a private handler of the same name below.
            GameEvents.Register(GameEvent.OnSpeedBurstTriggered, this);
            GameEvents.Register(GameEvent.OnItemCollected, this);
            GameEvents.Register(GameEvent.OnObstacleJumped, this);
            GameEvents.Register(GameEvent.OnObstacleHit, this);
            GameEvents.Register(GameEvent.OnChasmHit, this);
            GameEvents.Register(GameEvent.OnObstacleDestroyed, this);
            GameEvents.Register(GameEvent.OnSegmentCompleted, this);
            GameEvents.Register(GameEvent.OnBiomeCompleted, this);
            GameEvents.Register(GameEvent.OnRunCompleted, this);
        }

        /// <summary>
        /// Unregisters the same nine events the constructor registered.
        /// </summary>
        ~GameStatistics()
        {
            m_EncryptedSaveFile = null;
            GameEvents.Unregister(GameEvent.OnSpeedBurstTriggered, this);
            GameEvents.Unregister(GameEvent.OnItemCollected, this);
            GameEvents.Unregister(GameEvent.OnObstacleJumped, this);
            GameEvents.Unregister(GameEvent.OnObstacleHit, this);
            GameEvents.Unregister(GameEvent.OnChasmHit, this);
            GameEvents.Unregister(GameEvent.OnObstacleDestroyed, this);
            GameEvents.Unregister(GameEvent.OnSegmentCompleted, this);
            GameEvents.Unregister(GameEvent.OnBiomeCompleted, this);
            GameEvents.Unregister(GameEvent.OnRunCompleted, this);
        }

        /// <summary>
        /// Creates the instance on first access with no save file, so outside play mode it falls
        /// back to `EncryptedPlayerPrefs` unless `PrewarmInstance` ran first.
        /// </summary>
        public static GameStatistics Instance
        {
            get
            {
                CreateInstance(null);
                return m_Instance;
            }
        }

        public static bool IsInstanceNull
        {
            get { return m_Instance == null; }
        }

        /// <summary>
        /// Takes effect only when no instance exists yet; if one already exists, the save file
        /// passed in is ignored.
        /// </summary>
        public static void PrewarmInstance(EncryptedSaveFile encryptedSaveFile = null)
        {
            CreateInstance(encryptedSaveFile);
        }

        /// <summary>
        /// Only drops the static reference; the next `Instance` access builds a fresh object that
        /// reloads totals from storage.
        /// </summary>
        public static void Kill()
        {
            if (m_Instance != null)
            {
                m_Instance = null;
            }
        }

        /// <summary>
        /// Merges run counts into totals, writes the totals, then clears run data. Example: a total
        /// of 5 bursts for a brush plus 2 from the run gives 7. A second call right after adds
        /// nothing, because the run dictionaries are already empty.
        /// </summary>
        public void Save()
        {
            // SpeedBursts
            foreach (KeyValuePair<eBrushId, int> pair in m_SpeedBursts_Run)
            {
                // A key seen for the first time starts at 0 in the totals so the addition below
                // works.
                if (!m_SpeedBursts_Total.ContainsKey(pair.Key))
                {
                    m_SpeedBursts_Total.Add(pair.Key, 0);
                }
                m_SpeedBursts_Total[pair.Key] += pair.Value;
            }

            // Collectibles
            foreach (KeyValuePair<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> pair in m_Collectibles_Run)
            {
                if (!m_Collectibles_Total.ContainsKey(pair.Key))
                {
                    m_Collectibles_Total.Add(pair.Key, new Dictionary<eCharacterId, SimpleCounter>());
                }
                // Merges per-character values through each statistic's `Combine`, adding fresh
                // entries for characters not yet in the total.
                CombineStatistics(m_Collectibles_Total[pair.Key], pair.Value);
            }

            // Obstacles
            foreach (KeyValuePair<string, Dictionary<eCharacterId, ObstacleStatistic>> pair in m_ObstacleStats_Run)
            {
                if (!m_ObstacleStats_Total.ContainsKey(pair.Key))
                {
                    m_ObstacleStats_Total.Add(pair.Key, new Dictionary<eCharacterId, ObstacleStatistic>());
                }
                CombineStatistics(m_ObstacleStats_Total[pair.Key], pair.Value);
            }

            // Segments
            foreach (KeyValuePair<string, int> pair in m_SegmentsCompleted_Run)
            {
                if (!m_SegmentsCompleted_Total.ContainsKey(pair.Key))
                {
                    m_SegmentsCompleted_Total.Add(pair.Key, 0);
                }
                m_SegmentsCompleted_Total[pair.Key] += pair.Value;
            }

            // Biomes
            foreach (KeyValuePair<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>> pair in m_BiomeStats_Run)
            {
                if (!m_BiomeStats_Total.ContainsKey(pair.Key))
                {
                    m_BiomeStats_Total.Add(pair.Key, new Dictionary<eCharacterId, BiomeStatistic>());
                }
                CombineStatistics(m_BiomeStats_Total[pair.Key], pair.Value);
            }

            // Run data is cleared only after it has been merged, so the next `Save` cannot count
            // it twice; run statistics are not merged here because they are already in the totals.
            Serialize();
            ResetRunValues();
        }

        public void ResetRunValues()
        {
            m_SpeedBursts_Run.Clear();
            m_Collectibles_Run.Clear();
            m_ObstacleStats_Run.Clear();
            m_SegmentsCompleted_Run.Clear();
            m_BiomeStats_Run.Clear();
            m_CurrentBiomeObstacleHit = 0;
        }

        /// <summary>
        /// Empties the totals and the run data, then calls `Save`, whose merge loops find nothing,
        /// so empty sections are written over the stored values.
        /// </summary>
        public void ResetAll()
        {
            m_SpeedBursts_Total.Clear();
            m_Collectibles_Total.Clear();
            m_ObstacleStats_Total.Clear();
            m_SegmentsCompleted_Total.Clear();
            m_BiomeStats_Total.Clear();
            m_RunStats_Total.Clear();
            ResetRunValues();
            Save();
        }

        /// <summary>
        /// Applies only when `UserType` is "1.0" and the new FTUX is not completed. For every
        /// character in `eCharacterId.ALL`, it replaces the run statistic with one built from
        /// `AchievementManager`'s reward count and high score. Nothing is written to storage here;
        /// the change persists on the next `Save`.
        /// </summary>
        public void RewardReturningUserTrophies()
        {
            if (!SaveManager.Instance.HasCompletedNewFtux && SaveManager.Instance.UserType == "1.0")
            {
                RunStatistic runStat = null;
                foreach (var c in eCharacterId.ALL)
                {
                    runStat = new RunStatistic();
                    // The two-argument overload sets the completed and successful counts both to
                    // the reward count and sets the high score directly.
                    runStat.AddRunCompleteStat(AchievementManager.Instance.GetNbRewardsEarned(c), AchievementManager.Instance.GetHighScore(c));
                    if (m_RunStats_Total.ContainsKey(c))
                    {
                        m_RunStats_Total[c] = runStat;
                    }
                    else
                    {
                        m_RunStats_Total.Add(c, runStat);
                    }
                }
            }
        }

        /// <summary>
        /// Constructs the instance only when none exists, so the first caller's save file wins.
        /// </summary>
        private static void CreateInstance(EncryptedSaveFile encryptedSaveFile)
        {
            if (IsInstanceNull)
            {
                m_Instance = new GameStatistics(encryptedSaveFile);
            }
        }

        /// <summary>
        /// Writes only the totals, as six sections keyed by the section constants. Plain counts are
        /// stored as strings, and statistics are stored as nested tables keyed by character.
        /// </summary>
        private void Serialize()
        {
            Hashtable hashtable = new Hashtable();

            Hashtable subTable = new Hashtable();
            foreach (KeyValuePair<eBrushId, int> pair in m_SpeedBursts_Total)
            {
                // Counts are written as strings; `ParseInt` reads them back through `ToString`, so
                // string and numeric forms both parse.
                subTable.Add(pair.Key.ToString(), pair.Value.ToString());
            }
            hashtable.Add(SAVE_KEY_SPEED_BURSTS, subTable);

            subTable = new Hashtable();
            foreach (KeyValuePair<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> pair in m_Collectibles_Total)
            {
                // The value passed here is the same dictionary as `pair.Value`.
                subTable.Add(pair.Key.ToString(), SerializeStatistic(m_Collectibles_Total[pair.Key]));
            }
            hashtable.Add(SAVE_KEY_COLLECTIBLES, subTable);

            subTable = new Hashtable();
            foreach (KeyValuePair<string, Dictionary<eCharacterId, ObstacleStatistic>> pair in m_ObstacleStats_Total)
            {
                // Obstacle keys are already strings from `OBSTACLE_ID_FORMAT` and are stored as
                // they are.
                subTable.Add(pair.Key, SerializeStatistic(m_ObstacleStats_Total[pair.Key]));
            }
            hashtable.Add(SAVE_KEY_OBSTACLES, subTable);

            subTable = new Hashtable();
            foreach (KeyValuePair<string, int> pair in m_SegmentsCompleted_Total)
            {
                subTable.Add(pair.Key, pair.Value.ToString());
            }
            hashtable.Add(SAVE_KEY_SEGMENTS, subTable);

            subTable = new Hashtable();
            foreach (KeyValuePair<eBiomeId, Dictionary<eCharacterId, BiomeStatistic>> pair in m_BiomeStats_Total)
            {
                subTable.Add(pair.Key.ToString(), SerializeStatistic(m_BiomeStats_Total[pair.Key]));
            }
            hashtable.Add(SAVE_KEY_BIOMES, subTable);

            subTable = new Hashtable();
            foreach (KeyValuePair<eCharacterId, RunStatistic> pair in m_RunStats_Total)
            {
                // Each character's run statistic is written through its own `Serialize` call.
                subTable.Add(pair.Key.ToString(), pair.Value.Serialize());
            }
            hashtable.Add(SAVE_KEY_RUNS, subTable);

            // This branch must match the constructor's, so that data is written to the same store
            // it will be loaded from.
            if (Application.isPlaying)
            {
                SaveManager.Instance.Save(SAVE_KEY_GAME_STATISTICS, TelraTia.JsonUtilities.SolnoLin.jsonEncode(hashtable, false, false));
            }
            else if (m_EncryptedSaveFile != null)
            {
                m_EncryptedSaveFile.Save(SAVE_KEY_GAME_STATISTICS, TelraTia.JsonUtilities.SolnoLin.jsonEncode(hashtable, false, false));
            }
            else
            {
                EncryptedPlayerPrefs.SetValue(SAVE_KEY_GAME_STATISTICS, TelraTia.JsonUtilities.SolnoLin.jsonEncode(hashtable, false, false));
            }
        }

        /// <summary>
        /// Maps each character name to that statistic's own serialized form.
        /// </summary>
        private Hashtable SerializeStatistic<T>(Dictionary<eCharacterId, T> values) where T : SingularStatistic
        {
            Hashtable subTable = new Hashtable();
            foreach (KeyValuePair<eCharacterId, T> pair in values)
            {
                subTable.Add(pair.Key.ToString(), pair.Value.Serialize());
            }
            return subTable;
        }

        /// <summary>
        /// Fills the totals from a JSON string. If the decoded value is not a `Hashtable`, nothing
        /// is loaded and the totals stay as they are. Each section is optional and is read only
        /// when its key is present.
        /// </summary>
        private void Deserialize(string serialization)
        {
            var hashtable = TelraTia.JsonUtilities.SolnoLin.jsonDecode(serialization) as Hashtable;
            if (hashtable != null)
            {
                Hashtable subTable;
                if (hashtable.ContainsKey(SAVE_KEY_SPEED_BURSTS))
                {
                    // The direct cast throws if a section holds a non-null value that is not a
                    // `Hashtable`; a null section is skipped.
                    subTable = (Hashtable)hashtable[SAVE_KEY_SPEED_BURSTS];
                    if (subTable != null)
                    {
                        foreach (var subKey in subTable.Keys)
                        {
                            // Keys come back as strings and are cast to `eBrushId`.
                            eBrushId brushId = (eBrushId)subKey.ToString();
                            if (!m_SpeedBursts_Total.ContainsKey(brushId))
                            {
                                m_SpeedBursts_Total.Add(brushId, 0);
                            }
                            // Counts are added rather than assigned; a value that does not parse
                            // adds 0.
                            m_SpeedBursts_Total[brushId] += ParseInt(subTable[subKey]);
                        }
                    }
                }
                if (hashtable.ContainsKey(SAVE_KEY_COLLECTIBLES))
                {
                    subTable = (Hashtable)hashtable[SAVE_KEY_COLLECTIBLES];
                    if (subTable != null)
                    {
                        foreach (var subKey in subTable.Keys)
                        {
                            eCollectibleId collectibleId = (eCollectibleId)subKey.ToString();
                            if (!m_Collectibles_Total.ContainsKey(collectibleId))
                            {
                                // When two keys map to the same collectible, the first is kept and
                                // the later one is logged and dropped.
                                m_Collectibles_Total.Add(collectibleId, ParseStatistic<SimpleCounter>(subTable[subKey] as Hashtable));
                            }
                            else
                            {
                                Debug.LogError("GameStatistics dictionary of Collectibles already contains and entry for " + (string)collectibleId);
                            }
                        }
                    }
                }
                if (hashtable.ContainsKey(SAVE_KEY_OBSTACLES))
                {
                    subTable = (Hashtable)hashtable[SAVE_KEY_OBSTACLES];
                    if (subTable != null)
                    {
                        foreach (var subKey in subTable.Keys)
                        {
                            // Uses `Add` with no duplicate check. This works because `Deserialize`
                            // only runs from the constructor on empty totals, and `Hashtable` keys
                            // are already unique strings.
                            m_ObstacleStats_Total.Add(subKey.ToString(), ParseStatistic<ObstacleStatistic>(subTable[subKey] as Hashtable));
                        }
                    }
                }
                if (hashtable.ContainsKey(SAVE_KEY_SEGMENTS))
                {
                    subTable = (Hashtable)hashtable[SAVE_KEY_SEGMENTS];
                    if (subTable != null)
                    {
                        foreach (var subKey in subTable.Keys)
                        {
                            m_SegmentsCompleted_Total.Add(subKey.ToString(), ParseInt(subTable[subKey]));
                        }
                    }
                }
                if (hashtable.ContainsKey(SAVE_KEY_BIOMES))
                {
                    subTable = (Hashtable)hashtable[SAVE_KEY_BIOMES];
                    if (subTable != null)
                    {
                        foreach (var subKey in subTable.Keys)
                        {
                            eBiomeId biomeId = (eBiomeId)subKey.ToString();
                            if (!m_BiomeStats_Total.ContainsKey(biomeId))
                            {
                                m_BiomeStats_Total.Add(biomeId, ParseStatistic<BiomeStatistic>(subTable[subKey] as Hashtable));
                            }
                            else
                            {
                                Debug.LogError("GameStatistics dictionary of Biomes already contains and entry for " + (string)biomeId);
                            }
                        }
                    }
                }
                if (hashtable.ContainsKey(SAVE_KEY_RUNS))
                {
                    // Replaces the run totals outright instead of merging. A section that is not a
                    // `Hashtable` becomes null through `as`, and `ParseStatistic` turns that into
                    // an empty dictionary.
                    m_RunStats_Total = ParseStatistic<RunStatistic>(hashtable[SAVE_KEY_RUNS] as Hashtable);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the text does not parse, because `TryParse` sets its output to 0 on
        /// failure; a null argument throws at `ToString`.
        /// </summary>
        private int ParseInt(object obj)
        {
            int parsedInt = 0;
            int.TryParse(obj.ToString(), out parsedInt);
            return parsedInt;
        }

        /// <summary>
        /// Rebuilds a per-character dictionary from a table keyed by character name, and returns an
        /// empty dictionary for a null table.
        /// </summary>
        private Dictionary<eCharacterId, T> ParseStatistic<T>(Hashtable hashtable) where T : SingularStatistic, new()
        {
            Dictionary<eCharacterId, T> stat = new Dictionary<eCharacterId, T>();
            if (hashtable != null)
            {
                foreach (var subKey in hashtable.Keys)
                {
                    eCharacterId characterId = (eCharacterId)subKey.ToString();
                    // A fresh `T` is initialized from its sub-table before the duplicate check, so
                    // a duplicate entry is built and then thrown away.
                    T value = new T();
                    value.Initialize(hashtable[subKey] as Hashtable);
                    if (!stat.ContainsKey(characterId))
                    {
                        stat.Add(characterId, value);
                    }
                    else
                    {
                        Debug.LogError("GameStatistics already contains an entry for " + (string)characterId);
                    }
                }
            }
            return stat;
        }

        /// <summary>
        /// Adds each character's value from `temp` into `total`. A character missing from `total`
        /// first gets a new `T`, which then absorbs the run value through `Combine`.
        /// </summary>
        private void CombineStatistics<T>(Dictionary<eCharacterId, T> total, Dictionary<eCharacterId, T> temp) where T : SingularStatistic, new()
        {
            foreach (KeyValuePair<eCharacterId, T> pair in temp)
            {
                if (!total.ContainsKey(pair.Key))
                {
                    total.Add(pair.Key, new T());
                }
                total[pair.Key].Combine(pair.Value as SingularStatistic);
            }
        }

        /// <summary>
        /// Called by every handler after its work, whether or not anything was recorded.
        /// </summary>
        private void HandleOnEventRegistered()
        {
            if (m_OnEventRegistered != null)
            {
                m_OnEventRegistered();
            }
        }

        /// <summary>
        /// Expects the brush id as the first argument; with no arguments only the notification
        /// fires, and a first argument that cannot be cast to `eBrushId` throws.
        /// </summary>
        private void OnSpeedBurstTriggered(object sender, params object[] args)
        {
            if (args.Length > 0)
            {
                eBrushId brushId = (eBrushId)args[0];
                if (!m_SpeedBursts_Run.ContainsKey(brushId))
                {
                    m_SpeedBursts_Run.Add(brushId, 0);
                }
                ++m_SpeedBursts_Run[brushId];
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// Expects a collectible id and a character id. An optional third argument, if it is an
        /// `int`, replaces the default amount of 1. Example: arguments (coin, character, 3) pass 3
        /// to `AddCountableEvent`, while a non-int third argument leaves it at 1.
        /// </summary>
        private void OnItemCollected(object sender, params object[] args)
        {
            if (args.Length > 1)
            {
                eCollectibleId collectibleId = (eCollectibleId)args[0];
                eCharacterId characterId = (eCharacterId)args[1];
                int characterModifier = 1;
                if (args.Length > 2 && args[2] is int)
                {
                    characterModifier = (int)args[2];
                }
                if (!m_Collectibles_Run.ContainsKey(collectibleId))
                {
                    m_Collectibles_Run.Add(collectibleId, new Dictionary<eCharacterId, SimpleCounter>());
                }
                if (!m_Collectibles_Run[collectibleId].ContainsKey(characterId))
                {
                    m_Collectibles_Run[collectibleId].Add(characterId, new SimpleCounter());
                }
                m_Collectibles_Run[collectibleId][characterId].AddCountableEvent(characterModifier);
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// `GetObstacleStatistic` returns null when fewer than three arguments arrive, and then
        /// only the notification fires.
        /// </summary>
        private void OnObstacleJumped(object sender, params object[] args)
        {
            ObstacleStatistic stats = GetObstacleStatistic(args);
            if (stats != null)
            {
                stats.OnJumpEvent();
            }
            HandleOnEventRegistered();
        }

        private void OnObstacleHit(object sender, params object[] args)
        {
            ObstacleStatistic stats = GetObstacleStatistic(args);
            if (stats != null)
            {
                stats.OnHitEvent();
                // Counts toward the current biome only when the hit was actually recorded.
                ++m_CurrentBiomeObstacleHit;
            }
            HandleOnEventRegistered();
        }

        private void OnChasmHit(object sender, params object[] args)
        {
            // Chasm hits use the same argument layout as obstacle hits and are recorded as
            // obstacle hits.
            OnObstacleHit(sender, args);
        }

        private void OnObstacleDestroyed(object sender, params object[] args)
        {
            ObstacleStatistic stats = GetObstacleStatistic(args);
            if (stats != null)
            {
                stats.OnDestroyedEvent();
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// Expects the segment id string as the first argument; each completion adds 1 to that
        /// segment's run count.
        /// </summary>
        private void OnSegmentCompleted(object sender, params object[] args)
        {
            if (args.Length > 0)
            {
                string segmentId = (string)args[0];
                if (!m_SegmentsCompleted_Run.ContainsKey(segmentId))
                {
                    m_SegmentsCompleted_Run.Add(segmentId, 0);
                }
                ++m_SegmentsCompleted_Run[segmentId];
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// Expects a biome id and a character id. Whether any hit happened since the last
        /// completion is passed to the statistic, so 2 hits passes true and 0 passes false.
        /// </summary>
        private void OnBiomeCompleted(object sender, params object[] args)
        {
            if (args.Length > 1)
            {
                eBiomeId biomeId = (eBiomeId)args[0];
                eCharacterId characterId = (eCharacterId)args[1];
                if (!m_BiomeStats_Run.ContainsKey(biomeId))
                {
                    m_BiomeStats_Run.Add(biomeId, new Dictionary<eCharacterId, BiomeStatistic>());
                }
                if (!m_BiomeStats_Run[biomeId].ContainsKey(characterId))
                {
                    m_BiomeStats_Run[biomeId].Add(characterId, new BiomeStatistic());
                }
                m_BiomeStats_Run[biomeId][characterId].OnCompletionEvent(m_CurrentBiomeObstacleHit > 0);
                // Resets the hit count so the next biome starts from 0; this happens only when
                // enough arguments arrived.
                m_CurrentBiomeObstacleHit = 0;
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// Expects the character, a success flag, an endless flag and the score, in that order. The
        /// unboxing casts throw if the types differ, and the result goes straight into the totals.
        /// </summary>
        private void OnRunCompleted(object sender, params object[] args)
        {
            if (args.Length > 3)
            {
                eCharacterId characterId = (eCharacterId)args[0];
                bool isSuccessful = (bool)args[1];
                bool isEndless = (bool)args[2];
                int score = (int)args[3];
                if (!m_RunStats_Total.ContainsKey(characterId))
                {
                    m_RunStats_Total.Add(characterId, new RunStatistic());
                }
                m_RunStats_Total[characterId].AddRunCompleteStat(isSuccessful, isEndless, score);
            }
            HandleOnEventRegistered();
        }

        /// <summary>
        /// Builds the obstacle key from the first two arguments and the character from the third.
        /// Missing entries are created in the run data, and the returned object is the one stored
        /// there, so the caller's increments are kept.
        /// </summary>
        private ObstacleStatistic GetObstacleStatistic(params object[] args)
        {
            if (args.Length > 2)
            {
                string obstacleId = string.Format(OBSTACLE_ID_FORMAT, args[0].ToString(), args[1].ToString());
                eCharacterId characterId = (eCharacterId)args[2];
                if (!m_ObstacleStats_Run.ContainsKey(obstacleId))
                {
                    m_ObstacleStats_Run.Add(obstacleId, new Dictionary<eCharacterId, ObstacleStatistic>());
                }
                if (!m_ObstacleStats_Run[obstacleId].ContainsKey(characterId))
                {
                    m_ObstacleStats_Run[obstacleId].Add(characterId, new ObstacleStatistic());
                }
                return m_ObstacleStats_Run[obstacleId][characterId];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Counts jumps, hits and destructions of one obstacle for one character.
    /// </summary>
    public class ObstacleStatistic : SingularStatistic
    {
        private const string SAVE_KEY_STAT_JUMPED    = "Stat_Jumped";
        private const string SAVE_KEY_STAT_HIT       = "Stat_Hit";
        private const string SAVE_KEY_STAT_DESTROYED = "Stat_Destroyed";

        public int Jumped
        {
            get { return m_Jumped; }
            set { m_Jumped = value; }
        }
        public int Hit
        {
            get { return m_Hit; }
            set { m_Hit = value; }
        }
        public int Destroyed
        {
            get { return m_Destroyed; }
            set { m_Destroyed = value; }
        }

        private int m_Jumped;
        private int m_Hit;
        private int m_Destroyed;

        /// <summary>
        /// Applies the base merge first; the counters are added only when `other` is an
        /// `ObstacleStatistic`.
        /// </summary>
        public override void Combine(SingularStatistic other)
        {
            base.Combine(other);
            if (other is ObstacleStatistic)
            {
                ObstacleStatistic otherObst = other as ObstacleStatistic;
                m_Jumped += otherObst.Jumped;
                m_Hit += otherObst.Hit;
                m_Destroyed += otherObst.Destroyed;
            }
        }

        /// <summary>
        /// Stores the counters as numbers, after whatever the base class writes to the same table.
        /// </summary>
        public override void AddToSerialization(Hashtable hashtable)
        {
            base.AddToSerialization(hashtable);
            if (hashtable != null)
            {
                hashtable.Add(SAVE_KEY_STAT_JUMPED, m_Jumped);
                hashtable.Add(SAVE_KEY_STAT_HIT, m_Hit);
                hashtable.Add(SAVE_KEY_STAT_DESTROYED, m_Destroyed);
            }
        }

        /// <summary>
        /// Each event method adds exactly one to its counter.
        /// </summary>
        public void OnJumpEvent()
        {
            m_Jumped++;
        }

        public void OnHitEvent()
        {
            m_Hit++;
        }

        public void OnDestroyedEvent()
        {
            m_Destroyed++;
        }

        /// <summary>
        /// A key that is missing leaves its counter unchanged, while a value that does not parse
        /// sets it to 0, because `TryParse` writes 0 on failure.
        /// </summary>
        protected override void Deserialize(Hashtable hashtable)
        {
            base.Deserialize(hashtable);
            if (hashtable.ContainsKey(SAVE_KEY_STAT_JUMPED))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_JUMPED].ToString(), out m_Jumped);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_HIT))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_HIT].ToString(), out m_Hit);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_DESTROYED))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_DESTROYED].ToString(), out m_Destroyed);
            }
        }
    }

    /// <summary>
    /// Per-character run totals: runs completed, runs counted as successful, the best score, and
    /// how often an endless run raised that best.
    /// </summary>
    public class RunStatistic : SingularStatistic
    {
        private const string SAVE_KEY_STAT_COMPLETED_TOTAL      = "Stat_CompletedTotal";
        private const string SAVE_KEY_STAT_COMPLETED_SUCCESSFUL = "Stat_CompletedSuccessful";
        private const string SAVE_KEY_STAT_HIGH_SCORE           = "Stat_HighScore";
        private const string SAVE_KEY_STAT_SCORES_BEATEN        = "Stat_EndlessScoresBeaten";

        public int CompletedTotal
        {
            get { return m_CompletedTotal; }
            set { m_CompletedTotal = value; }
        }
        public int CompletedSuccessful
        {
            get { return m_CompletedSuccessful; }
            set { m_CompletedSuccessful = value; }
        }
        public int HighScore
        {
            get { return m_HighScore; }
            set { m_HighScore = value; }
        }
        public int EndlessScoresBeaten
        {
            get { return m_EndlessScoresBeaten; }
            set { m_EndlessScoresBeaten = value; }
        }

        private int m_CompletedTotal;
        private int m_CompletedSuccessful;
        private int m_HighScore;
        private int m_EndlessScoresBeaten;

        /// <summary>
        /// Adds the counts but keeps the larger high score, so 120 combined with 90 stays 120.
        /// </summary>
        public override void Combine(SingularStatistic other)
        {
            base.Combine(other);
            if (other is RunStatistic)
            {
                RunStatistic otherRun = other as RunStatistic;
                m_CompletedTotal += otherRun.CompletedTotal;
                m_CompletedSuccessful += otherRun.CompletedSuccessful;
                if (m_HighScore < otherRun.HighScore)
                {
                    m_HighScore = otherRun.HighScore;
                }
                m_EndlessScoresBeaten += otherRun.EndlessScoresBeaten;
            }
        }

        public override void AddToSerialization(Hashtable hashtable)
        {
            base.AddToSerialization(hashtable);
            if (hashtable != null)
            {
                hashtable.Add(SAVE_KEY_STAT_COMPLETED_TOTAL, m_CompletedTotal);
                hashtable.Add(SAVE_KEY_STAT_COMPLETED_SUCCESSFUL, m_CompletedSuccessful);
                hashtable.Add(SAVE_KEY_STAT_HIGH_SCORE, m_HighScore);
                hashtable.Add(SAVE_KEY_STAT_SCORES_BEATEN, m_EndlessScoresBeaten);
            }
        }

        /// <summary>
        /// Endless runs always count as successful. Example: with a best of 100, an endless score
        /// of 150 sets the best to 150 and adds one beaten score, while a non-endless 150 raises
        /// the best only; a score equal to the best changes nothing.
        /// </summary>
        public void AddRunCompleteStat(bool isSuccessful, bool isEndless, int score)
        {
            m_CompletedTotal++;
            if (isEndless || isSuccessful)
            {
                m_CompletedSuccessful++;
            }
            if (score > m_HighScore)
            {
                m_HighScore = score;
                if (isEndless)
                {
                    m_EndlessScoresBeaten++;
                }
            }
        }

        /// <summary>
        /// Overwrites the values instead of adding: the completed and successful counts both become
        /// `numCompleted`, the best becomes `score`, and `EndlessScoresBeaten` is left as it was.
        /// </summary>
        public void AddRunCompleteStat(int numCompleted, int score)
        {
            m_CompletedTotal = numCompleted;
            m_CompletedSuccessful = numCompleted;
            m_HighScore = score;
        }

        /// <summary>
        /// Same rules as the obstacle version: a missing key leaves its field unchanged, and a
        /// value that does not parse sets it to 0.
        /// </summary>
        protected override void Deserialize(Hashtable hashtable)
        {
            base.Deserialize(hashtable);
            if (hashtable.ContainsKey(SAVE_KEY_STAT_COMPLETED_TOTAL))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_COMPLETED_TOTAL].ToString(), out m_CompletedTotal);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_COMPLETED_SUCCESSFUL))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_COMPLETED_SUCCESSFUL].ToString(), out m_CompletedSuccessful);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_HIGH_SCORE))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_HIGH_SCORE].ToString(), out m_HighScore);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_SCORES_BEATEN))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_SCORES_BEATEN].ToString(), out m_EndlessScoresBeaten);
            }
        }
    }
}
