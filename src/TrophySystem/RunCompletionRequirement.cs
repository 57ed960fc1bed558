/*
 * Run requirement that counts completed runs from the all-time run statistics. When
 * m_OnlySuccesses is set, only successful completions count. The flag is saved as text under
 * "OnlySuccesses".
 */
using System.Collections;

namespace TrophySystem
{
	public class RunCompletionRequirement : RunStatisticRequirement
	{
		#region Variables
		private const string SAVE_KEY_ONLY_SUCCESSES = "OnlySuccesses";
		protected bool m_OnlySuccesses = false;
		#endregion

		#region Constructors
		public RunCompletionRequirement() { }
		public RunCompletionRequirement(Hashtable hashtable) : base(hashtable) { }
		#endregion

		#region Main Methods
		public override void DrawRequirement()
		{
			base.DrawRequirement();
		}
		#endregion

		#region Utility Methods
		protected override void AddToSerialization(Hashtable hashtable)
		{
			base.AddToSerialization(hashtable);
			hashtable.Add(SAVE_KEY_ONLY_SUCCESSES, m_OnlySuccesses.ToString());
		}

		protected override void Deserialize(Hashtable hashtable)
		{
			base.Deserialize(hashtable);

			if(hashtable.ContainsKey(SAVE_KEY_ONLY_SUCCESSES))
			{
				// The value is written with bool.ToString, giving "True" or "False". If the stored
				// text does not parse, TryParse sets the flag to false.
				bool.TryParse(hashtable[SAVE_KEY_ONLY_SUCCESSES].ToString(), out m_OnlySuccesses);
			}
		}

		override protected int GetCurrentCount(RunStatistic stats)
		{
			if(m_OnlySuccesses)
				return stats.CompletedSuccessful;
			return stats.CompletedTotal;
		}
		#endregion
	}
}
