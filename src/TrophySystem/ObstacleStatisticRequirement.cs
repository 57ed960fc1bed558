/*
 * Shared base for obstacle requirements; each subclass chooses which ObstacleStatistic field is
 * counted. Counts are summed over the listed obstacle ids, or over every obstacle when the list is
 * empty. Progress is the all-time total, loaded only outside single-run mode, plus the current
 * run's count, divided by the target. The ids are saved as strings under "ObstacleIds".
 */
using System.Collections;
using System.Collections.Generic;

namespace TrophySystem
{
	public abstract class ObstacleStatisticRequirement : CharacterStatisticRequirement<ObstacleStatistic>
	{
		#region Variables
		private const string SAVE_KEY_OBSTACLE_IDS = "ObstacleIds";

		protected List<string> m_ObstacleIds = new List<string>();
		#endregion

		#region Properties
		override protected string TargetLabel { get { return "Nb obstacle events"; } }
		#endregion

		#region Constructors
		public ObstacleStatisticRequirement() { }
		public ObstacleStatisticRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void UpdateCurrentTotal()
		{
			base.UpdateCurrentTotal();
			if(!m_IsSingleRun)
			{
				// In single-run mode CurrentTotal is left as the base update set it, so only the
				// run statistics add progress.
				CurrentTotal = GetCurrentCount(GameStatistics.Instance.ObstacleStats_Total);
			}
		}

		public override void UpdateCompletionRatio()
		{
			var currentTotal = CurrentTotal;
			currentTotal += GetCurrentCount(GameStatistics.Instance.ObstacleStats_Run);

			// A total of 3 plus 2 this run against a target of 10 gives 0.5, computed in float.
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

			var obstacleIds = new ArrayList();
			for(int i = 0; i < m_ObstacleIds.Count; ++i)
				obstacleIds.Add(m_ObstacleIds[i].ToString());
			hashtable.Add(SAVE_KEY_OBSTACLE_IDS, obstacleIds);
		}

		protected override void Deserialize(Hashtable hashtable)
		{
			base.Deserialize(hashtable);

			if(hashtable.ContainsKey(SAVE_KEY_OBSTACLE_IDS))
			{
				var obstacleIds = hashtable[SAVE_KEY_OBSTACLE_IDS] as ArrayList;
				if(obstacleIds != null)
				{
					foreach(var idStr in obstacleIds)
					{
						// Entries are appended to the list, which is not cleared first.
						m_ObstacleIds.Add(idStr.ToString());
					}
				}
			}
		}

		/// <summary>
		/// With two listed ids, of which only the first appears in the statistics, the count is the
		/// first id's per-character sum and the second adds 0. An empty list sums every obstacle.
		/// </summary>
		private int GetCurrentCount(Dictionary<string, Dictionary<eCharacterId, ObstacleStatistic>> stats)
		{
			int count = 0;
			if(m_ObstacleIds.Count > 0)
			{
				for(int i = 0; i < m_ObstacleIds.Count; ++i)
				{
					if(stats.ContainsKey(m_ObstacleIds[i]))
						count += GetCurrentCount(stats[m_ObstacleIds[i]]);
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
