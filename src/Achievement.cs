using System.Collections.Generic;
using System.Security;

/// <summary>
/// One achievement of the XML file (a flower of a character's vine): its rewards, and whether the
/// player has completed it, which is saved.
/// </summary>
public class Achievement
{
    public class sReward
    {
        public string m_RewardName = string.Empty;
    }

    private const string NAME_ATTRIBUTE = "name";
    private const string UNLOCKED_BY_ATTRIBUTE = "unlockedBy";
    private const string LOCKED_ATTRIBUTE = "locked";
    private const string REPEATABLE_ATTRIBUTE = "repeatable";
    private const string REWARD_ELEMENT = "Reward";
    private const string SAVE_KEY_FORMAT = "Achievement_{0}_Completed";

    private readonly string m_Name;
    private readonly string m_UnlockedBy;
    private readonly bool m_IsLockedAtStart;
    private readonly bool m_IsRepeatable;
    private readonly List<sReward> m_Rewards = new List<sReward>();
    private bool m_IsLocked;

    /// <summary>
    /// Reads the achievement element: name, unlockedBy, locked and repeatable attributes, and its
    /// Reward children.
    /// </summary>
    public Achievement(SecurityElement element)
    {
        m_Name = element.Attribute(NAME_ATTRIBUTE) ?? string.Empty;
        m_UnlockedBy = element.Attribute(UNLOCKED_BY_ATTRIBUTE) ?? string.Empty;
        m_IsLockedAtStart = element.Attribute(LOCKED_ATTRIBUTE) == "true";
        m_IsRepeatable = element.Attribute(REPEATABLE_ATTRIBUTE) == "true";
        m_IsLocked = m_IsLockedAtStart;

        if (element.Children != null)
        {
            foreach (SecurityElement child in element.Children)
            {
                if (child.Tag == REWARD_ELEMENT)
                {
                    sReward reward = new sReward();
                    reward.m_RewardName = child.Attribute(NAME_ATTRIBUTE) ?? string.Empty;
                    m_Rewards.Add(reward);
                }
            }
        }
    }

    public string Name
    {
        get { return m_Name; }
    }

    /// <summary>
    /// The achievement whose completion unlocks this one; empty when none does.
    /// </summary>
    public string UnlockedBy
    {
        get { return m_UnlockedBy; }
    }

    public bool IsRepeatable
    {
        get { return m_IsRepeatable; }
    }

    public bool IsLocked
    {
        get { return m_IsLocked; }
        set { m_IsLocked = value; }
    }

    public IList<sReward> Rewards
    {
        get { return m_Rewards.AsReadOnly(); }
    }

    public bool IsCompleted
    {
        get { return SaveManager.Instance.Load(SaveKey, false); }
        set { SaveManager.Instance.Save(SaveKey, value); }
    }

    /// <summary>
    /// Back to the state of the XML: not completed, and locked if it starts locked.
    /// </summary>
    public virtual void Reset()
    {
        SaveManager.Instance.Remove(SaveKey);
        m_IsLocked = m_IsLockedAtStart;
    }

    private string SaveKey
    {
        get { return string.Format(SAVE_KEY_FORMAT, m_Name); }
    }
}
