/*
 * Obstacle requirement whose progress counts the Jumped field of each ObstacleStatistic; the
 * parent class chooses which obstacles are summed and how totals combine.
 */
using System.Collections;

namespace TrophySystem
{
	public class ObstacleJumpedRequirement : ObstacleStatisticRequirement
	{
		#region Properties
		override protected string TargetLabel { get { return "Nb obstacles to jump over"; } }
		#endregion

		#region Constructors
		public ObstacleJumpedRequirement() { }
		public ObstacleJumpedRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Utility Methods
		override protected int GetCurrentCount(ObstacleStatistic stats)
		{
			return stats.Jumped;
		}
		#endregion
	}
}
