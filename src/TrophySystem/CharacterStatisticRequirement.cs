/*
 * Counts a per-character statistic over a set of characters: subclasses read one character's
 * count, GetCurrentCount sums it over a dictionary of statistics, and the character set is saved
 * as a list of id strings and read back in Deserialize.
 */
using System.Collections;
using System.Collections.Generic;

namespace TrophySystem
{
    /// <summary>
    /// A requirement on a per-character statistic T, summed over the listed characters, or over
    /// all characters when none are listed.
    /// </summary>
    public abstract class CharacterStatisticRequirement<T> : BaseTrophyRequirement where T : SingularStatistic
    {
        private const string SAVE_KEY_CHARACTER_IDS = "CharacterIds";

        /// <summary>
        /// An empty list means every character counts; a duplicate id counts nothing twice, because
        /// the list is only tested for membership.
        /// </summary>
        protected List<eCharacterId> m_CharacterIds = new List<eCharacterId>();

        protected CharacterStatisticRequirement()
        {
        }

        protected CharacterStatisticRequirement(Hashtable hashtable) : base(hashtable)
        {
        }

        /// <summary>
        /// The count this requirement reads from one character's statistic.
        /// </summary>
        protected abstract int GetCurrentCount(T stats);

        /// <summary>
        /// With counts A 3 and B 5, the ids [A] give 3 and an empty list gives 8.
        /// </summary>
        protected int GetCurrentCount(Dictionary<eCharacterId, T> stats)
        {
            int count = 0;
            foreach (KeyValuePair<eCharacterId, T> stat in stats)
            {
                if (m_CharacterIds.Count == 0 || m_CharacterIds.Contains(stat.Key))
                {
                    count += GetCurrentCount(stat.Value);
                }
            }

            return count;
        }

        protected override void AddToSerialization(Hashtable hashtable)
        {
            base.AddToSerialization(hashtable);

            ArrayList characterIds = new ArrayList();
            for (int i = 0; i < m_CharacterIds.Count; ++i)
            {
                characterIds.Add(m_CharacterIds[i].ToString());
            }
            hashtable.Add(SAVE_KEY_CHARACTER_IDS, characterIds);
        }

        /// <summary>
        /// Runs from the base constructor; the list above already exists then, because field
        /// initializers run before base constructors.
        /// </summary>
        protected override void Deserialize(Hashtable hashtable)
        {
            base.Deserialize(hashtable);

            ArrayList characterIds = hashtable[SAVE_KEY_CHARACTER_IDS] as ArrayList;
            if (characterIds != null)
            {
                foreach (object id in characterIds)
                {
                    // Converts the saved string back to an id; a null result is skipped.
                    eCharacterId characterId = id.ToString();
                    if (characterId != null)
                    {
                        m_CharacterIds.Add(characterId);
                    }
                }
            }
        }
    }
}
