/*
 * Run requirement that counts the high score only once it reaches the target, and that allows
 * single-run mode.
 */
using System.Collections;

namespace TrophySystem
{
	public class RunHighScoreRequirement : RunStatisticRequirement
	{
		#region Properties
		override protected bool AllowSingleRun { get { return true; } }
		override protected string TargetLabel { get { return "Highscore to beat"; } }
		#endregion

		#region Constructors
		public RunHighScoreRequirement() { }
		public RunHighScoreRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Utility Methods
		override protected int GetCurrentCount(RunStatistic stats)
		{
			// With a target of 5000, a high score of 4999 counts as 0 and gives a ratio of 0,
			// while 6000 counts as 6000 and gives a ratio of 1.2.
			return stats.HighScore >= m_RequirementTarget ? stats.HighScore : 0;
		}
		#endregion
	}
}
