namespace Advertisement.AdRewards
{
    /// <summary>
    /// What a rewarded ad gives: the location it was shown for and the reward amount.
    /// </summary>
    public class AdRewardInfo
    {
        public enum eRewardResult
        {
            FINISHED,
            SKIPPED
        }

        public AdRewardInfo(string location, float amount)
        {
            Location = location;
            Amount = amount;
        }

        public string Location { get; private set; }

        public float Amount { get; private set; }
    }
}
