/*
 * Adds two per-biome counters to the base statistic: total completions and completions without
 * hitting an obstacle. Both can be summed, saved and loaded.
 */
using System.Collections;

namespace TrophySystem
{
    /// <summary>
    /// Integer statistic.
    /// </summary>
    public class BiomeStatistic : SingularStatistic
    {
        #region Data keys
        private const string SAVE_KEY_STAT_COMPLETED_TOTAL = "Stat_CompletedTotal";
        private const string SAVE_KEY_STAT_COMPLETED_NOHIT = "Stat_CompletedNoHit";
        #endregion

        #region Internal references
        // Statistic
        private int m_CompletedTotal = 0;
        private int m_CompletedNoHit = 0;
        #endregion

        #region Properties
        public int CompletedTotal
        {
            get { return m_CompletedTotal; }
            set { m_CompletedTotal = value; }
        }
        public int CompletedNoHit
        {
            get { return m_CompletedNoHit; }
            set { m_CompletedNoHit = value; }
        }
        #endregion

        public override void Combine(SingularStatistic other)
        {
            base.Combine(other);

            // Counters are summed only when the other statistic is also a BiomeStatistic;
            // otherwise only the base part is combined.
            if (other is BiomeStatistic)
            {
                BiomeStatistic otherStat = other as BiomeStatistic;
                m_CompletedTotal += otherStat.CompletedTotal;
                m_CompletedNoHit += otherStat.CompletedNoHit;
            }
        }

        public override void AddToSerialization(Hashtable hashtable)
        {
            base.AddToSerialization(hashtable);

            // Hashtable.Add throws on an existing key, so the table must not already hold these
            // two keys.
            if (hashtable != null)
            {
                hashtable.Add(SAVE_KEY_STAT_COMPLETED_TOTAL, m_CompletedTotal);
                hashtable.Add(SAVE_KEY_STAT_COMPLETED_NOHIT, m_CompletedNoHit);
            }
        }

        public void OnCompletionEvent(bool hasHitObstacle)
        {
            // Every completion counts toward the total; only hit-free ones also raise the no-hit
            // count, so recorded events never push CompletedNoHit above the total.
            ++m_CompletedTotal;

            if (!hasHitObstacle)
            {
                ++m_CompletedNoHit;
            }
        }

        protected override void Deserialize(Hashtable hashtable)
        {
            base.Deserialize(hashtable);

            // A missing key keeps the current value; a value that does not parse sets the counter
            // to 0, since TryParse writes 0 on failure.
            if (hashtable.ContainsKey(SAVE_KEY_STAT_COMPLETED_TOTAL))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_COMPLETED_TOTAL].ToString(), out m_CompletedTotal);
            }
            if (hashtable.ContainsKey(SAVE_KEY_STAT_COMPLETED_NOHIT))
            {
                int.TryParse(hashtable[SAVE_KEY_STAT_COMPLETED_NOHIT].ToString(), out m_CompletedNoHit);
            }
        }
    }
}
