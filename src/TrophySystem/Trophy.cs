using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrophySystem
{
    /// <summary>
    /// A trophy of the trophy file: its requirements, tier and ember reward, and the player's
    /// state of it (earned at the end of the run that completes it, then revealed and collected in
    /// the trophy menu), which is saved.
    /// </summary>
    public class Trophy
    {
        #region Public Enums
        public enum eTier
        {
            BRONZE,
            SILVER,
            GOLD
        }
        #endregion

        #region Constants
        private const string KEY_ID = "Id";
        private const string KEY_TIER = "Tier";
        private const string KEY_EMBER_VALUE = "EmberValue";
        private const string KEY_TITLE = "LocalizationKey_Title";
        private const string KEY_INFO = "LocalizationKey_Info";
        private const string KEY_REQUIREMENTS = "Requirements";
        private const string KEY_REQUIREMENT_TYPE = "Type";
        private const string REQUIREMENT_NAMESPACE = "TrophySystem.";

        private const string SAVE_KEY_EARNED = "Trophy_{0}_Earned";
        private const string SAVE_KEY_COLLECTED = "Trophy_{0}_Collected";
        private const string SAVE_KEY_REVEALED = "Trophy_{0}_Revealed";
        #endregion

        #region Variables
        private readonly string m_Id;
        private readonly int m_Index;
        private readonly eTier m_Tier;
        private readonly int m_EmberValue;
        private readonly string m_LocalizationKey_Title;
        private readonly string m_LocalizationKey_Info;
        private readonly List<BaseTrophyRequirement> m_Requirements = new List<BaseTrophyRequirement>();

        /// <summary>
        /// Set once the requirements are met, so a trophy completed within a run stays completed
        /// after the run's statistics are folded away, until it is earned.
        /// </summary>
        private bool m_IsCompleted;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the trophy from its definition; index is its place in the trophy file.
        /// </summary>
        public Trophy(Hashtable definition, int index)
        {
            m_Index = index;
            m_Id = definition[KEY_ID] as string ?? string.Empty;
            m_LocalizationKey_Title = definition[KEY_TITLE] as string ?? string.Empty;
            m_LocalizationKey_Info = definition[KEY_INFO] as string ?? string.Empty;

            if (definition.ContainsKey(KEY_TIER))
            {
                Enum.TryParse(definition[KEY_TIER].ToString(), out m_Tier);
            }

            if (definition.ContainsKey(KEY_EMBER_VALUE))
            {
                int.TryParse(definition[KEY_EMBER_VALUE].ToString(), out m_EmberValue);
            }

            ArrayList requirements = definition[KEY_REQUIREMENTS] as ArrayList;
            if (requirements != null)
            {
                foreach (object requirement in requirements)
                {
                    AddRequirement(requirement as Hashtable);
                }
            }
        }
        #endregion

        #region Properties
        public string Id
        {
            get { return m_Id; }
        }

        public int Index
        {
            get { return m_Index; }
        }

        public eTier Tier
        {
            get { return m_Tier; }
        }

        public string LocalizationKey_Title
        {
            get { return m_LocalizationKey_Title; }
        }

        public string LocalizationKey_Info
        {
            get { return m_LocalizationKey_Info; }
        }

        public bool IsSingleRunTrophy
        {
            get { return m_Requirements.Exists(requirement => requirement.IsSingleRun); }
        }

        /// <summary>
        /// The sum of the requirements' targets.
        /// </summary>
        public int TotalRequirement
        {
            get
            {
                int total = 0;
                foreach (BaseTrophyRequirement requirement in m_Requirements)
                {
                    total += requirement.RequirementTarget;
                }
                return total;
            }
        }

        /// <summary>
        /// The sum of the requirements' saved counts.
        /// </summary>
        public int CurrentTotal
        {
            get
            {
                int total = 0;
                foreach (BaseTrophyRequirement requirement in m_Requirements)
                {
                    total += requirement.CurrentTotal;
                }
                return total;
            }
        }

        /// <summary>
        /// 1 once completed or earned; otherwise the mean of the requirements' ratios, each capped at 1.
        /// </summary>
        public float CompletionRatio
        {
            get
            {
                if (m_IsCompleted || IsEarned || m_Requirements.Count == 0)
                {
                    return 1f;
                }

                float sum = 0f;
                foreach (BaseTrophyRequirement requirement in m_Requirements)
                {
                    sum += Mathf.Clamp01(requirement.CompletionRatio);
                }
                return sum / m_Requirements.Count;
            }
        }

        public bool IsCompleted
        {
            get { return m_IsCompleted || IsEarned; }
        }

        public bool IsEarned
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_EARNED, m_Id), false); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_EARNED, m_Id), value); }
        }

        public bool IsCollected
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_COLLECTED, m_Id), false); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_COLLECTED, m_Id), value); }
        }

        public bool IsRevealed
        {
            get { return SaveManager.Instance.Load(string.Format(SAVE_KEY_REVEALED, m_Id), false); }
            set { SaveManager.Instance.Save(string.Format(SAVE_KEY_REVEALED, m_Id), value); }
        }
        #endregion

        #region Main Methods
        public int GetEmberValue()
        {
            return m_EmberValue;
        }

        /// <summary>
        /// Reads the lifetime totals from the statistics, then the ratios.
        /// </summary>
        public void UpdateCurrentTotal()
        {
            foreach (BaseTrophyRequirement requirement in m_Requirements)
            {
                requirement.UpdateCurrentTotal();
            }

            UpdateCompletionRatio();
        }

        /// <summary>
        /// Recomputes the ratios with the current run's statistics; marks the trophy completed when
        /// every requirement is met.
        /// </summary>
        public void UpdateCompletionRatio()
        {
            bool isMet = m_Requirements.Count > 0;
            foreach (BaseTrophyRequirement requirement in m_Requirements)
            {
                requirement.UpdateCompletionRatio();
                isMet &= requirement.CompletionRatio >= 1f;
            }

            m_IsCompleted |= isMet;
        }

        /// <summary>
        /// Forgets a completion that was not earned, as after a run that was abandoned.
        /// </summary>
        public void ClearUnearnedCompletion()
        {
            m_IsCompleted = false;
            UpdateCompletionRatio();
        }

        /// <summary>
        /// Back to not earned, collected nor revealed.
        /// </summary>
        public void Reset()
        {
            SaveManager.Instance.Remove(string.Format(SAVE_KEY_EARNED, m_Id));
            SaveManager.Instance.Remove(string.Format(SAVE_KEY_COLLECTED, m_Id));
            SaveManager.Instance.Remove(string.Format(SAVE_KEY_REVEALED, m_Id));
            m_IsCompleted = false;
            UpdateCurrentTotal();
        }
        #endregion

        #region Utility Methods
        private void AddRequirement(Hashtable definition)
        {
            if (definition == null || !definition.ContainsKey(KEY_REQUIREMENT_TYPE))
            {
                Debug.LogError("Trophy " + m_Id + ": a requirement has no type");
                return;
            }

            Type type = Type.GetType(REQUIREMENT_NAMESPACE + definition[KEY_REQUIREMENT_TYPE]);
            if (type == null || type.IsAbstract || !typeof(BaseTrophyRequirement).IsAssignableFrom(type))
            {
                Debug.LogError("Trophy " + m_Id + ": unknown requirement type " + definition[KEY_REQUIREMENT_TYPE]);
                return;
            }

            m_Requirements.Add((BaseTrophyRequirement)Activator.CreateInstance(type, definition));
        }
        #endregion
    }
}
