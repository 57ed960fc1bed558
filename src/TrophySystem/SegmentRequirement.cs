/*
 * Requirement built directly on BaseTrophyRequirement that counts finished segments. Each
 * statistic is a plain integer per segment id, with no split by character. Progress is the
 * all-time total, loaded only outside single-run mode, plus the current run's count, divided by
 * the target. The segment ids are saved as strings under "SegmentIds".
 */
using System.Collections;
using System.Collections.Generic;

namespace TrophySystem
{
	public class SegmentRequirement : BaseTrophyRequirement
	{
		#region Variables
		private const string SAVE_KEY_SEGMENT_IDS = "SegmentIds";

		protected List<string> m_SegmentIds = new List<string>();
		#endregion

		#region Properties
		override protected string TargetLabel { get { return "Nb of segments to finish"; } }
		#endregion

		#region Constructors
		public SegmentRequirement() { }
		public SegmentRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void UpdateCurrentTotal()
		{
			base.UpdateCurrentTotal();

			if(!m_IsSingleRun)
			{
				// In single-run mode CurrentTotal keeps whatever the base update set.
				CurrentTotal = GetCurrentCount(GameStatistics.Instance.SegmentsCompleted_Total);
			}
		}

		public override void UpdateCompletionRatio()
		{
			var currentTotal = CurrentTotal;
			currentTotal += GetCurrentCount(GameStatistics.Instance.SegmentsCompleted_Run);

			// A total of 6 plus 4 this run against a target of 20 gives 0.5, computed in float.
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

			var segmentIds = new ArrayList();
			for(int i = 0; i < m_SegmentIds.Count; ++i)
				segmentIds.Add(m_SegmentIds[i].ToString());
			hashtable.Add(SAVE_KEY_SEGMENT_IDS, segmentIds);
		}

		protected override void Deserialize(Hashtable hashtable)
		{
			base.Deserialize(hashtable);

			if(hashtable.ContainsKey(SAVE_KEY_SEGMENT_IDS))
			{
				var segmentIds = hashtable[SAVE_KEY_SEGMENT_IDS] as ArrayList;
				if(segmentIds != null)
				{
					foreach(var idStr in segmentIds)
					{
						// Entries are appended to the list, which is not cleared first.
						m_SegmentIds.Add(idStr.ToString());
					}
				}
			}
		}

		/// <summary>
		/// For segment counts of 3 and 2, an empty id list gives 5. Listing only the first segment
		/// gives 3, and a listed id that is not in the table adds 0.
		/// </summary>
		private int GetCurrentCount(Dictionary<string, int> stats)
		{
			int count = 0;
			if(m_SegmentIds.Count > 0)
			{
				for(int i = 0; i < m_SegmentIds.Count; ++i)
				{
					if(stats.ContainsKey(m_SegmentIds[i]))
						count += stats[m_SegmentIds[i]];
				}
			}
			else
			{
				foreach(var stat in stats.Values)
				{
					count += stat;
				}
			}
			return count;
		}
		#endregion
	}
}
