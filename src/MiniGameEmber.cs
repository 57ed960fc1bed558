using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class managing the behaviour of a single instance of emberdrop.
/// </summary>
public class MiniGameEmber : MonoBehaviour
{
    private const float MINIMUM_RANGE = 2f;
    private const float MAXIMUM_RANGE = 2.7f;

    [SerializeField]
    protected Hover m_Hover = null;

    [SerializeField]
    protected UIButton m_Button = null;

    [SerializeField]
    protected ParticleSystem m_EmberCircle = null;

    #region Ember Movement
    [Header("Ember Movement")]
    [SerializeField]
    protected int m_EmberAmount = 3;

    [SerializeField]
    protected float m_MoveSpeed = 3f;

    [SerializeField]
    protected Vector3 m_StartScale = Vector3.zero;

    [SerializeField]
    protected float m_ScaleTime = 0.3f;

    [SerializeField]
    protected float m_DestroyTime = 0.6f;
    #endregion

    #region Collection Animation
    [Header("Collection Animation")]
    [SerializeField]
    protected List<ParticleSystem> m_ParticleTrails = new List<ParticleSystem>();

    [SerializeField]
    protected List<ParticleSystem> m_ParticleTap = new List<ParticleSystem>();

    protected Vector3 m_EndPosition = Vector3.zero;
    protected Vector3 m_EmberUIPos = Vector3.zero;

    protected bool m_Tapped = false;
    #endregion

    /// <summary>
    /// Callback for when the ember is collected.
    /// </summary>
    private Action<MiniGameEmber> m_OnCollectedCallBack = null;

    private PulseTapHint m_PulseHint = null;

    public int EmberAmount
    {
        get { return m_EmberAmount; }
    }

    public bool Tapped
    {
        get { return m_Tapped; }
    }

    public PulseTapHint PulseHint
    {
        get { return m_PulseHint; }
        set { m_PulseHint = value; }
    }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.ButtonFiredResponse += OnButtonFired;
            // Tapping stays off until the fly-in finishes, so an ember cannot be collected
            // mid-flight.
            m_Button.m_IsEnabled = false;
        }

        // Starts invisible so nothing shows before Move scales it up; Initialize resets this again
        // for reuse.
        transform.localScale = Vector3.zero;
    }

    private void OnDestroy()
    {
        if (m_Button != null)
        {
            m_Button.ButtonFiredResponse -= OnButtonFired;
        }

        RemovePulseHint();
        // Stops only this ember's tweens, as Collect does, so other embers keep animating.
        iTween.Stop(gameObject);
        StopAllCoroutines();

        m_OnCollectedCallBack = null;
        // Both callbacks are dropped so no caller is invoked from an ember being destroyed.
        m_OnTapCallBack = null;
    }

    /// <summary>
    /// Initialize the ember game object, to move to pos and call onCollect upon tap.
    /// </summary>
    /// <param name="pos">Location to move to</param>
    /// <param name="emberSymbolPos">Position of the UI symbol counting the collected embers.</param>
    /// <param name="onCollect">Action to perform upon collection.</param>
    /// <param name="onTap">Action to perform upon player tap.</param>
    public void Initialize(Vector3 pos, Vector3 emberSymbolPos, Action<MiniGameEmber> onCollect, Action onTap)
    {
        m_EndPosition = pos;
        m_EmberUIPos = emberSymbolPos;
        transform.localScale = Vector3.zero;
        m_OnCollectedCallBack = onCollect;
        m_OnTapCallBack = onTap;
    }

    /// <summary>
    /// Moves the ember to its intended position.
    /// </summary>
    /// <param name="delay">Time to wait before starting the movement</param>
    public void Move(float delay = 0f)
    {
        if (m_PulseHint != null)
        {
            // The hint is parented to the ember so it travels and hovers with it; z of -1 keeps it
            // in front of the ember.
            m_PulseHint.gameObject.transform.SetParent(gameObject.transform);
            m_PulseHint.transform.localPosition = new Vector3(0f, 0f, -1f);
        }

        Hashtable scaleParam = new Hashtable()
        {
            {"delay", delay},
            {"scale", Vector3.one},
            {"time", m_ScaleTime},
            {"easetype", iTween.EaseType.easeInOutCubic}
        };
        // Scale and move share the same delay, so the ember grows while it flies in.
        iTween.ScaleTo(gameObject, scaleParam);

        Hashtable param = new Hashtable();
        param.Add("delay", delay);
        // Only x and y come from the target; the current z is kept so draw order does not change.
        param.Add("position", new Vector3(m_EndPosition.x, m_EndPosition.y, transform.position.z));
        // Speed rather than time, so farther targets take longer to arrive.
        param.Add("speed", m_MoveSpeed);
        param.Add("easetype", iTween.EaseType.easeInOutCubic);
        param.Add("oncomplete", "MoveDone");
        param.Add("oncompletetarget", gameObject);
        iTween.MoveTo(gameObject, param);
    }

    /// <summary>
    /// If tapped, starts the trail particles and moves the ember to the UI.
    /// </summary>
    public void Collect()
    {
        RemovePulseHint();
        // Clears the fly-in and any running scale tween before starting the flight to the counter,
        // so two MoveTo tweens never fight.
        iTween.Stop(gameObject);

        StartTrailParticles();
        if (m_Hover != null)
        {
            m_Hover.IsHovering = false;
        }

        Hashtable param = new Hashtable();
        param.Add("position", m_EmberUIPos);
        // Fixed time, so the flight to the counter lasts the same whatever the distance.
        param.Add("time", m_DestroyTime);
        param.Add("oncomplete", "OnScaleDown");
        param.Add("oncompletetarget", gameObject);
        param.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(gameObject, param);
    }

    /// <summary>
    /// When the MoveTo with iTween finishes, enable clicking and set the embers to hover.
    /// </summary>
    private void MoveDone()
    {
        if (m_Button != null)
        {
            m_Button.m_IsEnabled = true;
        }

        if (m_PulseHint != null)
        {
            m_PulseHint.gameObject.SetActive(true);
            // The hint restarts itself on completion, looping until RemovePulseHint clears this
            // delegate.
            m_PulseHint.OnDoneDelegate = m_PulseHint.StartHint;
            m_PulseHint.StartHint();
            // Showing the hint once marks the first-time tutorial done.
            SaveManager.Instance.EmberGameFtuxComplete = true;
        }

        if (m_Hover != null)
        {
            // Random float speed per ember so several floating embers drift out of step; the range
            // is 2 to 2.7.
            m_Hover.VerticalFloatSpeed = UnityEngine.Random.Range(MINIMUM_RANGE, MAXIMUM_RANGE);
            m_Hover.IsHovering = true;
        }
    }

    /// <summary>
    /// Callback for when the ember is tapped.
    /// </summary>
    private Action m_OnTapCallBack = null;

    private void OnButtonFired()
    {
        m_Tapped = true;
        // Disabled at once so a second tap cannot collect the same ember twice.
        m_Button.m_IsEnabled = false;
        CollectionAnimation();

        if (m_OnTapCallBack != null)
        {
            m_OnTapCallBack();
        }
    }

    /// <summary>
    /// Called by iTween, upon the moving to destination of the ember. Invokes the
    /// onCollected callback and resets the particles.
    /// </summary>
    private void OnScaleDown()
    {
        if (m_OnCollectedCallBack != null)
        {
            m_OnCollectedCallBack(this);
        }

        // Stop before Start restarts the tap burst from the beginning as the ember reaches the
        // counter.
        StopTapParticles();
        StartTapParticles();
        StopTrailParticles();
        // Cleared so a reused ember reports untapped.
        m_Tapped = false;
    }

    private void RemovePulseHint()
    {
        if (m_PulseHint != null)
        {
            m_PulseHint.OnDoneDelegate = null;
            m_PulseHint.StopHint();
            m_PulseHint.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the ember after tap animation. Expanding ember, light glow.
    /// </summary>
    private void CollectionAnimation()
    {
        StartTapParticles();
        // Assumes m_EmberCircle is assigned; unlike the other serialized references it is not
        // null-checked.
        m_EmberCircle.Play();
        Collect();
    }

    /// <summary>
    /// Starts the falling particle emission.
    /// </summary>
    private void StartTrailParticles()
    {
        for (int i = 0; i < m_ParticleTrails.Count; i++)
        {
            m_ParticleTrails[i].Play();
        }
    }

    /// <summary>
    /// Stops the falling particle emission.
    /// </summary>
    private void StopTrailParticles()
    {
        for (int i = 0; i < m_ParticleTrails.Count; i++)
        {
            m_ParticleTrails[i].Stop();
        }
    }

    /// <summary>
    /// Starts the fire particle emission.
    /// </summary>
    private void StartTapParticles()
    {
        for (int i = 0; i < m_ParticleTap.Count; i++)
        {
            m_ParticleTap[i].Play();
        }
    }

    /// <summary>
    /// Stops the fire particle emission.
    /// </summary>
    private void StopTapParticles()
    {
        for (int i = 0; i < m_ParticleTap.Count; i++)
        {
            m_ParticleTap[i].Stop();
        }
    }
}
