using System.Collections;
using UnityEngine;

namespace TrophySystem
{
    /// <summary>
    /// One condition of a trophy: reach m_RequirementTarget of some statistic, over the player's
    /// lifetime or within a single run. CurrentTotal holds the saved lifetime count (0 for a
    /// single-run requirement); CompletionRatio adds the current run to it.
    /// </summary>
    public abstract class BaseTrophyRequirement
    {
        private const string SAVE_KEY_TYPE = "Type";
        private const string SAVE_KEY_REQUIREMENT_TARGET = "RequirementTarget";
        private const string SAVE_KEY_IS_SINGLE_RUN = "IsSingleRun";

        protected int m_RequirementTarget = 1;
        protected bool m_IsSingleRun = false;

        protected BaseTrophyRequirement()
        {
        }

        protected BaseTrophyRequirement(Hashtable hashtable)
        {
            Deserialize(hashtable);
        }

        public int RequirementTarget
        {
            get { return m_RequirementTarget; }
        }

        public bool IsSingleRun
        {
            get { return m_IsSingleRun; }
        }

        public int CurrentTotal { get; protected set; }

        public float CompletionRatio { get; protected set; }

        /// <summary>
        /// What the target counts, as shown next to it.
        /// </summary>
        protected abstract string TargetLabel { get; }

        /// <summary>
        /// Whether the requirement may be met within a single run.
        /// </summary>
        protected virtual bool AllowSingleRun
        {
            get { return true; }
        }

        /// <summary>
        /// Resets the saved count; multi-run subclasses then set it from the lifetime statistics.
        /// </summary>
        public virtual void UpdateCurrentTotal()
        {
            CurrentTotal = 0;
        }

        public abstract void UpdateCompletionRatio();

        /// <summary>
        /// Draws the requirement's target in an OnGUI pass.
        /// </summary>
        public virtual void DrawRequirement()
        {
            GUILayout.Label(TargetLabel + ": " + m_RequirementTarget + (m_IsSingleRun ? " (in a single run)" : string.Empty));
        }

        protected virtual void AddToSerialization(Hashtable hashtable)
        {
            hashtable.Add(SAVE_KEY_TYPE, GetType().Name);
            hashtable.Add(SAVE_KEY_REQUIREMENT_TARGET, m_RequirementTarget);
            hashtable.Add(SAVE_KEY_IS_SINGLE_RUN, m_IsSingleRun.ToString());
        }

        /// <summary>
        /// Reads the target and the single-run flag; single-run is ignored where not allowed.
        /// </summary>
        protected virtual void Deserialize(Hashtable hashtable)
        {
            if (hashtable.ContainsKey(SAVE_KEY_REQUIREMENT_TARGET))
            {
                int.TryParse(hashtable[SAVE_KEY_REQUIREMENT_TARGET].ToString(), out m_RequirementTarget);
            }

            if (hashtable.ContainsKey(SAVE_KEY_IS_SINGLE_RUN))
            {
                bool.TryParse(hashtable[SAVE_KEY_IS_SINGLE_RUN].ToString(), out m_IsSingleRun);
            }

            m_IsSingleRun = m_IsSingleRun && AllowSingleRun;
        }
    }
}
