/*
 * Holds one integer count: AddCountableEvent adds to it, Combine adds another counter's count
 * after the base combine, and the count is saved under its own key and read back on load.
 */
using System.Collections;

namespace TrophySystem
{
    /// <summary>
    /// A statistic that only counts.
    /// </summary>
    public class SimpleCounter : SingularStatistic
    {
        private const string SAVE_KEY_STAT_COUNTER = "Stat_Counter";

        private int m_Counter;

        public int Counter
        {
            get { return m_Counter; }
        }

        public void AddCountableEvent(int amount)
        {
            m_Counter += amount;
        }

        public override void Combine(SingularStatistic other)
        {
            base.Combine(other);

            // A statistic of another type adds nothing here.
            SimpleCounter otherCounter = other as SimpleCounter;
            if (otherCounter != null)
            {
                m_Counter += otherCounter.Counter;
            }
        }

        public override void AddToSerialization(Hashtable hashtable)
        {
            base.AddToSerialization(hashtable);
            hashtable.Add(SAVE_KEY_STAT_COUNTER, m_Counter);
        }

        protected override void Deserialize(Hashtable hashtable)
        {
            base.Deserialize(hashtable);

            if (hashtable.ContainsKey(SAVE_KEY_STAT_COUNTER))
            {
                // A value that does not parse sets the count to 0; a missing key keeps the current
                // count.
                int.TryParse(hashtable[SAVE_KEY_STAT_COUNTER].ToString(), out m_Counter);
            }
        }
    }
}
