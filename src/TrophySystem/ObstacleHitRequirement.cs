/*
 * Obstacle requirement whose progress counts the Hit field of each ObstacleStatistic; the parent
 * class chooses which obstacles are summed and how totals combine.
 */
using System.Collections;

namespace TrophySystem
{
	public class ObstacleHitRequirement : ObstacleStatisticRequirement
	{
		#region Properties
		override protected string TargetLabel { get { return "Obstacle collisions (NO invinciblity!)"; } }
		#endregion

		#region Constructors
		public ObstacleHitRequirement() { }
		public ObstacleHitRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Utility Methods
		override protected int GetCurrentCount(ObstacleStatistic stats)
		{
			return stats.Hit;
		}
		#endregion

	}
}
