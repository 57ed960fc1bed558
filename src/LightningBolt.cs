using UnityEngine;

/// <summary>
/// A lightning bolt shown for a short time each time it is triggered.
/// </summary>
public class LightningBolt : MonoBehaviour
{
    [SerializeField] private GameObject m_Bolt;
    [SerializeField] private float m_Duration = 0.1f;

    private Timer m_Timer = new Timer(0f);

    /// <summary>
    /// How long the bolt shows, in seconds.
    /// </summary>
    public float Duration
    {
        get { return m_Duration; }
        set { m_Duration = value; }
    }

    private void Awake()
    {
        m_Timer.IsHandlingPauseManager = true;
        m_Timer.m_OnDone = OnBoltDone;

        if (m_Bolt != null)
        {
            m_Bolt.SetActive(false);
        }
    }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_Timer.Update();
    }

    /// <summary>
    /// Shows the bolt; a bolt still showing starts its time over.
    /// </summary>
    public void Trigger()
    {
        if (m_Bolt != null)
        {
            m_Bolt.SetActive(true);
        }

        m_Timer.Start(m_Duration);
    }

    private void OnBoltDone()
    {
        if (m_Bolt != null)
        {
            m_Bolt.SetActive(false);
        }
    }
}
