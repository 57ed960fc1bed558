using System.Collections;

namespace TrophySystem
{
    /// <summary>
    /// Base of the per-character statistics: merged into lifetime totals with Combine and saved as
    /// a Hashtable of their fields.
    /// </summary>
    public abstract class SingularStatistic
    {
        /// <summary>
        /// Fills the statistic from a table written by Serialize; a null table leaves it at zero.
        /// </summary>
        public void Initialize(Hashtable hashtable)
        {
            if (hashtable != null)
            {
                Deserialize(hashtable);
            }
        }

        public Hashtable Serialize()
        {
            Hashtable hashtable = new Hashtable();
            AddToSerialization(hashtable);
            return hashtable;
        }

        /// <summary>
        /// Adds other's counts to this statistic; subclasses add their own fields.
        /// </summary>
        public virtual void Combine(SingularStatistic other)
        {
        }

        public virtual void AddToSerialization(Hashtable hashtable)
        {
        }

        protected virtual void Deserialize(Hashtable hashtable)
        {
        }
    }
}
