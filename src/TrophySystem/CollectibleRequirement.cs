/*
 * Trophy requirement that counts collected items, either for the listed collectible ids or, when
 * the list is empty, for every id in the statistics. Progress is CurrentTotal plus the current
 * run's count, divided by the target. Outside single-run mode, CurrentTotal is loaded from the
 * all-time statistics. The ids are saved as strings under "CollectibleIds" and read back through
 * eCollectibleId's implicit string conversion.
 */
using System.Collections;
using System.Collections.Generic;
using JalriZa.Extensions.Generics;

namespace TrophySystem
{
	public class CollectibleRequirement : CharacterStatisticRequirement<SimpleCounter>
	{
		#region Variables
		private const string SAVE_KEY_COLLECTIBLE_IDS = "CollectibleIds";

		protected List<eCollectibleId> m_CollectibleIds = new List<eCollectibleId>();
		#endregion

		#region Properties
		override protected string TargetLabel { get { return "Amount to collect"; } }
		#endregion

		#region Constructors
		public CollectibleRequirement() { }
		public CollectibleRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void UpdateCurrentTotal()
		{
			base.UpdateCurrentTotal();

			// In single-run mode the all-time total is not loaded here, so CurrentTotal keeps
			// whatever the base update set.
			if(!m_IsSingleRun)
			{
				CurrentTotal = GetCurrentCount(GameStatistics.Instance.Collectibles_Total);
			}
		}

		public override void UpdateCompletionRatio()
		{
			var currentTotal = CurrentTotal;
			currentTotal += GetCurrentCount(GameStatistics.Instance.Collectibles_Run);

			// The division is done in float. A stored 40 plus 10 this run against a target of 100
			// gives 0.5. A target of 0 gives Infinity, or NaN when the count is also 0, instead of
			// an exception.
			CompletionRatio = (float)currentTotal / (float)m_RequirementTarget;
		}

		public override void DrawRequirement()
		{
			base.DrawRequirement();
		}
		#endregion

		#region Utility Methods
		protected override void AddToSerialization(Hashtable hashtable)
		{
			base.AddToSerialization(hashtable);

			var collectibleIds = new ArrayList();
			for(int i = 0; i < m_CollectibleIds.Count; ++i)
				collectibleIds.Add(m_CollectibleIds[i].ToString());
			hashtable.Add(SAVE_KEY_COLLECTIBLE_IDS, collectibleIds);
		}

		protected override void Deserialize(Hashtable hashtable)
		{
			base.Deserialize(hashtable);

			if(hashtable.ContainsKey(SAVE_KEY_COLLECTIBLE_IDS))
			{
				var collectibleIds = hashtable[SAVE_KEY_COLLECTIBLE_IDS] as ArrayList;
				if(collectibleIds != null)
				{
					foreach(var idStr in collectibleIds)
					{
						// Each string is converted to an eCollectibleId by the implicit operator.
						// Entries are appended to the list, which is not cleared first.
						m_CollectibleIds.Add(idStr.ToString());
					}
				}
			}
		}

		override protected int GetCurrentCount(SimpleCounter stats)
		{
			return stats.Counter;
		}

		/// <summary>
		/// Each id's per-character table is summed through the base class's per-character overload.
		/// Listed ids that are absent from the statistics add 0, and an empty id list sums every
		/// collectible.
		/// </summary>
		private int GetCurrentCount(Dictionary<eCollectibleId, Dictionary<eCharacterId, SimpleCounter>> stats)
		{
			int count = 0;
			if(m_CollectibleIds.Count > 0)
			{
				for(int i = 0; i < m_CollectibleIds.Count; ++i)
				{
					if(stats.ContainsKey(m_CollectibleIds[i]))
						count += GetCurrentCount(stats[m_CollectibleIds[i]]);
				}
			}
			else
			{
				foreach(var characterStat in stats.Values)
				{
					count += GetCurrentCount(characterStat);
				}
			}
			return count;
		}
		#endregion
	}
}
