using UnityEngine;

/// <summary>
/// Decides when to ask for a rating: at every m_ChancesPerPrompt-th chance, while the app is not
/// rated and the internet can be reached. Rating opens the game's store page.
/// </summary>
public class RateThisAppManager : SingletonComponent<RateThisAppManager>
{
    private const string RATED_SAVE_KEY = "RateThisAppRated";
    private const string CHANCES_SAVE_KEY = "RateThisAppChances";
    private const string OPEN_ACTION = "GO_TO_RATE_THIS_APP";

    [SerializeField] private int m_ChancesPerPrompt = 3;

    public bool IsAppRated
    {
        get { return SaveManager.Instance.Load(RATED_SAVE_KEY, false); }
    }

    /// <summary>
    /// Counts a chance to ask and opens the rating popup when its turn has come; true when it
    /// opened.
    /// </summary>
    public bool TriggerPopup()
    {
        if (IsAppRated || !LandanoInternetReachability.Instance.IsInternetReachable)
        {
            return false;
        }

        int chances = SaveManager.Instance.Load(CHANCES_SAVE_KEY, 0) + 1;

        if (chances < m_ChancesPerPrompt)
        {
            SaveManager.Instance.Save(CHANCES_SAVE_KEY, chances);
            return false;
        }

        SaveManager.Instance.Save(CHANCES_SAVE_KEY, 0);
        FlowManager.Instance.TriggerAction(OPEN_ACTION);
        return true;
    }

    /// <summary>
    /// The player chose to rate: the store page opens and the app counts as rated.
    /// </summary>
    public void HandleRateItPressed()
    {
        SaveManager.Instance.Save(RATED_SAVE_KEY, true);
        StorePage.Open(GameConstants.APPSTORE_APP_ID);
    }
}
