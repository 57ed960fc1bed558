/*
 * Obstacle requirement whose progress counts the Destroyed field of each ObstacleStatistic; the
 * parent class chooses which obstacles are summed and how totals combine.
 */
using System.Collections;

namespace TrophySystem
{
	public class ObstacleDestroyedRequirement : ObstacleStatisticRequirement
	{
		#region Properties
		override protected string TargetLabel { get { return "Obstacles to destroy with powerup"; } }
		#endregion

		#region Constructors
		public ObstacleDestroyedRequirement() { }
		public ObstacleDestroyedRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Utility Methods
		override protected int GetCurrentCount(ObstacleStatistic stats)
		{
			return stats.Destroyed;
		}
		#endregion
	}
}
