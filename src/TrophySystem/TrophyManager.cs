using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace TrophySystem
{
    /// <summary>
    /// The trophies of Resources/Gameplay/Trophies, their progress from GameStatistics, and the
    /// lists the menus and the payoff show.
    /// </summary>
    public class TrophyManager
    {
        #region Constants
        private const string TROPHIES_PATH = "Gameplay/Trophies";
        private const string KEY_TROPHIES = "Trophies";
        #endregion

        #region Variables
        private static TrophyManager m_Instance;

        private readonly List<Trophy> m_Trophies = new List<Trophy>();

        /// <summary>
        /// Each trophy's ratio when the last run ended, to tell which ones the next run moves on.
        /// </summary>
        private readonly Dictionary<string, float> m_RatiosBeforeRun = new Dictionary<string, float>();
        private readonly List<Trophy> m_ProgressedTrophies = new List<Trophy>();
        #endregion

        #region Properties
        public static TrophyManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new TrophyManager();
                }

                return m_Instance;
            }
        }

        public static bool IsInstanceNull
        {
            get { return m_Instance == null; }
        }
        #endregion

        #region Constructors
        private TrophyManager()
        {
            TextAsset asset = Resources.Load<TextAsset>(TROPHIES_PATH);
            Hashtable file = asset != null ? asset.text.hashtableFromJson() : null;
            ArrayList definitions = file != null ? file[KEY_TROPHIES] as ArrayList : null;

            if (definitions == null)
            {
                Debug.LogError("TrophyManager: no trophy list at " + TROPHIES_PATH);
                return;
            }

            for (int i = 0; i < definitions.Count; ++i)
            {
                Hashtable definition = definitions[i] as Hashtable;
                if (definition != null)
                {
                    m_Trophies.Add(new Trophy(definition, m_Trophies.Count));
                }
            }

            foreach (Trophy trophy in m_Trophies)
            {
                trophy.UpdateCurrentTotal();
            }
            RecordRatios();
        }
        #endregion

        #region Main Methods
        /// <summary>
        /// Adds the trophies to the lists, creating the ones that are null: not yet earned, earned
        /// but not collected, and collected.
        /// </summary>
        public void PopulateTrophyLists(ref List<Trophy> incomplete, ref List<Trophy> toCollect, ref List<Trophy> collected)
        {
            incomplete = incomplete ?? new List<Trophy>();
            toCollect = toCollect ?? new List<Trophy>();
            collected = collected ?? new List<Trophy>();

            UpdateCompletionRatios();
            foreach (Trophy trophy in m_Trophies)
            {
                if (!trophy.IsEarned)
                {
                    incomplete.Add(trophy);
                }
                else if (!trophy.IsCollected)
                {
                    toCollect.Add(trophy);
                }
                else
                {
                    collected.Add(trophy);
                }
            }
        }

        public List<Trophy> GetCollectedTrophies()
        {
            return m_Trophies.FindAll(trophy => trophy.IsCollected);
        }

        public List<Trophy> GetEarnedUncollectedTrophies()
        {
            return m_Trophies.FindAll(trophy => trophy.IsEarned && !trophy.IsCollected);
        }

        /// <summary>
        /// The trophies whose IsEarned is earned, with their ratios up to date.
        /// </summary>
        public List<Trophy> GetEarnedTrophies(bool earned)
        {
            UpdateCompletionRatios();
            return m_Trophies.FindAll(trophy => trophy.IsEarned == earned);
        }

        /// <summary>
        /// The trophies completed, counting the current run, that are not earned yet.
        /// </summary>
        public List<Trophy> GetCompletedUnearnedTrophies()
        {
            UpdateCompletionRatios();
            return m_Trophies.FindAll(trophy => trophy.IsCompleted && !trophy.IsEarned);
        }

        /// <summary>
        /// The trophies the last completed run moved on without completing them.
        /// </summary>
        public List<Trophy> GetProgressedTrophies()
        {
            return m_ProgressedTrophies.FindAll(trophy => !trophy.IsCompleted);
        }

        /// <summary>
        /// A run has ended: its statistics join the saved totals, and the trophies it moved on are
        /// recorded for GetProgressedTrophies.
        /// </summary>
        public void OnRunCompleted()
        {
            UpdateCompletionRatios();
            GameStatistics.Instance.Save();

            m_ProgressedTrophies.Clear();
            foreach (Trophy trophy in m_Trophies)
            {
                trophy.UpdateCurrentTotal();

                float ratioBeforeRun;
                if (!trophy.IsEarned && m_RatiosBeforeRun.TryGetValue(trophy.Id, out ratioBeforeRun) && trophy.CompletionRatio > ratioBeforeRun)
                {
                    m_ProgressedTrophies.Add(trophy);
                }
            }

            RecordRatios();
        }

        /// <summary>
        /// A run was abandoned: its statistics and the completions it brought are dropped.
        /// </summary>
        public void OnRunQuit()
        {
            GameStatistics.Instance.ResetRunValues();

            foreach (Trophy trophy in m_Trophies)
            {
                trophy.UpdateCurrentTotal();
                trophy.ClearUnearnedCompletion();
            }

            RecordRatios();
        }

        /// <summary>
        /// Every trophy back to not earned, and progress read again from the statistics.
        /// </summary>
        public void ResetAll()
        {
            foreach (Trophy trophy in m_Trophies)
            {
                trophy.Reset();
            }

            m_ProgressedTrophies.Clear();
            RecordRatios();
        }
        #endregion

        #region Utility Methods
        private void UpdateCompletionRatios()
        {
            foreach (Trophy trophy in m_Trophies)
            {
                trophy.UpdateCompletionRatio();
            }
        }

        private void RecordRatios()
        {
            m_RatiosBeforeRun.Clear();
            foreach (Trophy trophy in m_Trophies)
            {
                m_RatiosBeforeRun[trophy.Id] = trophy.CompletionRatio;
            }
        }
        #endregion
    }
}
