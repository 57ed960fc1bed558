/*
 * Base for run requirements, which read only the all-time RunStats_Total table and add nothing
 * from the current run. Single-run mode is disallowed by default, and subclasses choose the
 * counted RunStatistic field.
 */
using System.Collections;

namespace TrophySystem
{
	public abstract class RunStatisticRequirement : CharacterStatisticRequirement<RunStatistic>
	{
		#region Properties
		override protected bool AllowSingleRun { get { return false; } }
		override protected string TargetLabel { get { return "Nb runs to complete"; } }
		#endregion

		#region Constructors
		public RunStatisticRequirement() { }
		public RunStatisticRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void UpdateCurrentTotal()
		{
			base.UpdateCurrentTotal();
			CurrentTotal = GetCurrentCount(GameStatistics.Instance.RunStats_Total);
		}

		public override void UpdateCompletionRatio()
		{
			// The ratio is computed from the all-time table directly instead of from CurrentTotal,
			// so no run value is added to it.
			var currentTotal = GetCurrentCount(GameStatistics.Instance.RunStats_Total);
			CompletionRatio = (float)currentTotal / (float)m_RequirementTarget;
		}
		#endregion
	}
}
