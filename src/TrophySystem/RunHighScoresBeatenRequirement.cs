/*
 * Run requirement whose progress is the number of endless-mode high scores beaten, read from the
 * all-time run statistics.
 */
using System.Collections;

namespace TrophySystem
{
	public class RunHighScoresBeatenRequirement : RunStatisticRequirement
	{
		#region Properties
		override protected string TargetLabel { get { return "Nb high scores to beat (in endless mode)"; } }
		#endregion

		#region Constructors
		public RunHighScoresBeatenRequirement() { }
		public RunHighScoresBeatenRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Utility Methods
		override protected int GetCurrentCount(RunStatistic stats)
		{
			return stats.EndlessScoresBeaten;
		}
		#endregion
	}
}
