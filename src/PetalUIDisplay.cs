/*
 * Links pickups to the petal meter. Each DisplayPetalUI call queues the new count and emits one
 * steered particle from the pickup's on-screen position. RefreshMeter is handed to
 * SteeredParticles as its callback, and each call shows the next queued count. m_LastPetalCount
 * always holds the newest count, which UpdatePetalCount applies at once without a trail. When the
 * child UIPanel finishes animating, the steering target is reset to the meter's current position.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Petal UI element.
/// </summary>
public class PetalUIDisplay : MonoBehaviour
{
    private const float PETAL_START_HORIZONTAL_OFFSET = 0f;
    private const float PETAL_START_VERTICAL_OFFSET = 150f;

    #region Serialised Data Members
    [SerializeField] private PetalMeter m_PetalMeter = null;
    [Header("VFX")]
    [SerializeField] private SteeredParticles m_PetalTrailSteering = null;    
    [SerializeField] private BouncyScale m_UIBounce = null;
    [SerializeField] private ParticleSystem m_PayoffParticles = null;
    [Header("SFX")]
    [SerializeField] private AudioClip m_BurstSFX = null;
	#endregion

	#region Member Data
    private int m_LastPetalCount;
    private int m_PetalGoal;
    private UIPanel m_Panel;
    /// <summary>
    /// Counts waiting to be shown, one per emitted trail particle, oldest first.
    /// </summary>
    private Queue<int> m_PetalCountQueue = new Queue<int>();
	#endregion

    private void Awake()
    {
		// The target is the meter's position when Awake runs. OnPanelAnimationComplete updates it
		// after the panel moves.
		m_PetalTrailSteering.Initialize(m_PetalMeter.transform.position, false, null, RefreshMeter);
        m_Panel = GetComponentInChildren<UIPanel>();
        if (m_Panel != null)
        {
            m_Panel.PanelAnimationComplete += OnPanelAnimationComplete;
        }
    }

    private void OnDestroy()
    {
        if (m_Panel != null)
        {
            m_Panel.PanelAnimationComplete -= OnPanelAnimationComplete;
        }
    }

    public void Initialize(int petalGoal, float petalMultiplier, bool isEndless = false)
    {
        m_PetalGoal = petalGoal;
        m_LastPetalCount = 0;
        m_PetalMeter.Initialize(m_LastPetalCount, petalGoal, petalMultiplier);
        m_UIBounce.Initialize();     
    }

    public void UpdatePetalCount(int petalCount)
    {
        // Dropping pending counts means a later callback finds the queue empty and shows this
        // count instead of an older one.
        m_PetalCountQueue.Clear();
        m_LastPetalCount = petalCount;
        RefreshMeter(m_LastPetalCount);
    }

    public void DisplayPetalUI(Vector3 worldPosition, int petalCount)
    {
        m_PetalCountQueue.Enqueue(petalCount);
        m_LastPetalCount = petalCount;
		
        // Maps the pickup from the perspective camera to screen space, then into the GUI camera's
        // world space, so the particle starts over the pickup on screen.
        Vector3 screenPosition = CameraManager.Instance["PerspectiveCamera"].WorldToScreenPoint(worldPosition);
        m_PetalTrailSteering.Emit(CameraManager.Instance.GUICamera.ScreenToWorldPoint(screenPosition), 1);
    }

    public void PlayPayoffParticles()
    {
        if (m_PayoffParticles != null)
        {
            m_PayoffParticles.Play();
        }
        if (m_BurstSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_BurstSFX);
        }
    }

    private void OnPanelAnimationComplete(bool isHidden)
    {
        m_PetalTrailSteering.SetTarget(m_PetalMeter.transform.position);
    }

    private void RefreshMeter(params object[] paramters)
    {
        int petalCount = m_LastPetalCount;

        // Each callback takes the oldest queued count. When that empties the queue, the count must
        // equal m_LastPetalCount; otherwise it is logged and replaced, so the meter settles on the
        // latest count. An empty queue shows the latest count.
        if (m_PetalCountQueue.Count > 0)
        {
            petalCount = m_PetalCountQueue.Dequeue();

            if (m_PetalCountQueue.Count == 0 && petalCount != m_LastPetalCount)
            {
                Debug.LogError("Last petal count in queue does not match the expected count.");
                petalCount = m_LastPetalCount;
            }
        }

        m_PetalMeter.UpdateMeter(petalCount, m_PetalGoal);
        m_UIBounce.StartBounce();
    }
}
