/*
 * Requirement built directly on BaseTrophyRequirement that counts speed bursts, either for the
 * listed brush ids or for all brushes when the list is empty. Progress is the all-time total,
 * loaded only outside single-run mode, plus the current run's count, divided by the target. The
 * brush ids are saved as strings under "BrushIds".
 */
using System.Collections;
using System.Collections.Generic;

namespace TrophySystem
{
	public class SpeedBurstRequirement : BaseTrophyRequirement
	{
		#region Variables
		private const string SAVE_KEY_BRUSH_IDS = "BrushIds";

		protected List<eBrushId> m_BrushIds = new List<eBrushId>();
		#endregion

		#region Properties
		override protected string TargetLabel { get { return "Nb speed bursts"; } }
		#endregion
		
		#region Constructors
		public SpeedBurstRequirement() { }
		public SpeedBurstRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void UpdateCurrentTotal()
		{
			base.UpdateCurrentTotal();

			if(!m_IsSingleRun)
			{
				// In single-run mode CurrentTotal keeps whatever the base update set.
				CurrentTotal = GetCurrentCount(GameStatistics.Instance.SpeedBursts_Total);
			}
		}

		public override void UpdateCompletionRatio()
		{
			var currentTotal = CurrentTotal;
			currentTotal += GetCurrentCount(GameStatistics.Instance.SpeedBursts_Run);

			// A total of 8 plus 2 this run against a target of 5 gives 2.0, so the ratio can
			// exceed 1.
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

			var brushIds = new ArrayList();
			for(int i = 0; i < m_BrushIds.Count; ++i)
				brushIds.Add(m_BrushIds[i].ToString());
			hashtable.Add(SAVE_KEY_BRUSH_IDS, brushIds);
		}

		protected override void Deserialize(Hashtable hashtable)
		{
			base.Deserialize(hashtable);

			if(hashtable.ContainsKey(SAVE_KEY_BRUSH_IDS))
			{
				var brushIds = hashtable[SAVE_KEY_BRUSH_IDS] as ArrayList;
				if(brushIds != null)
				{
					foreach(var idStr in brushIds)
					{
						// Each string becomes an eBrushId through that type's implicit conversion.
						// Entries are appended to the list, which is not cleared first.
						m_BrushIds.Add(idStr.ToString());
					}
				}
			}
		}

		/// <summary>
		/// For burst counts of 4 and 1, an empty id list gives 5. A listed brush that is not in the
		/// table adds 0.
		/// </summary>
		private int GetCurrentCount(Dictionary<eBrushId, int> stats)
		{
			int count = 0;
			if(m_BrushIds.Count > 0)
			{
				for(int i = 0; i < m_BrushIds.Count; ++i)
				{
					if(stats.ContainsKey(m_BrushIds[i]))
						count += stats[m_BrushIds[i]];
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
