/*
 * Drives a guide character's Animator, hover component and particle trail through a set of Play
 * methods. Each Play method shows or hides the brush object, reparents the trail, switches the
 * Animator so exactly one of seven bool parameters is true, and sets the trail's play state; all
 * but the giggling one also set the hover flag. ForceParticles is shared state: while it is true,
 * the methods that would stop the trail leave it running. Awake caches the child components that
 * most members use, so it must run before them. Resize scales the object along with its hover
 * distances, particle sizes and touch hint.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class FairyGuide : MonoBehaviour
{
    #region Constants
    // ANIMATIONS
    private const string ANIMATOR_IDLE = "Idle";
    private const string ANIMATOR_FLYING = "Flying";
    private const string ANIMATOR_POINT_RIGHT = "PointRight";
    private const string ANIMATOR_POINT_LEFT = "PointLeft";
    private const string ANIMATOR_GIGGLING = "Giggling";
    private const string ANIMATOR_WHEEL = "Wheel";
    private const string ANIMATOR_BRUSH = "Brush";
    /// <summary>
    /// Every animator bool the class knows. PlayAnimation clears each of them except the requested
    /// one, so a new state bool has to be listed here or it will stay set after another animation
    /// plays.
    /// </summary>
    private static readonly List<string> ANIMATOR_KEYS = new List<string>()
    {
        ANIMATOR_IDLE,
        ANIMATOR_FLYING,
        ANIMATOR_POINT_LEFT,
        ANIMATOR_POINT_RIGHT,
        ANIMATOR_GIGGLING,
        ANIMATOR_WHEEL,
        ANIMATOR_BRUSH,
    };
    #endregion Constants
    #region private data
    /// <summary>
    /// Optional object shown only during the brush animation; SetBrushActive skips it when
    /// unassigned.
    /// </summary>
    [SerializeField]
    private GameObject m_Brush;
    /// <summary>
    /// Parent of the trail during the wheel animation only.
    /// </summary>
    [SerializeField]
    private Transform m_Tail;
    /// <summary>
    /// Parent of the trail in every other animation.
    /// </summary>
    [SerializeField]
    private Transform m_ParticleDefaultParent;
    /// <summary>
    /// Optional object toggled by EnableBody.
    /// </summary>
    [SerializeField]
    private GameObject m_Body;   
    private Animator m_FairyAnimator;
    private Hover m_Hover;
    private ParticleSystem m_ParticleTrail;
    /// <summary>
    /// While true, the Play methods that would otherwise stop the trail leave it running.
    /// </summary>
    private bool m_ForceParticles = false;
    #endregion private data


    #region public accessors
    public bool IsHovering
    {
        get
        {
            return m_Hover.IsHovering;
        }
        set
        {
            m_Hover.IsHovering = value;
        }
    }

    /// <summary>
    /// Reads and toggles the trail's GameObject, not its emission, so a Stop() call leaves this
    /// true.
    /// </summary>
    public bool ParticlesActive
    {
        get
        {
            return m_ParticleTrail.gameObject.activeSelf;
        }
        set
        {
            m_ParticleTrail.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Turning this on activates and starts the trail at once. Turning it off changes nothing until
    /// the next Play method that stops the trail.
    /// </summary>
    public bool ForceParticles
    {
        get
        {
            return m_ForceParticles;
        }
        set
        {
            m_ForceParticles = value;
            if (m_ForceParticles == true)
            {
                ParticlesActive = true;
                m_ParticleTrail.Play();
            }
        }
    }

    public Animator Animator
    {
        get
        {
            return m_FairyAnimator;
        }
    }
    #endregion public accessors

    #region public functions

    void Awake()
    {
        // Takes the first Animator, Hover and ParticleSystem found on this object or its children.
        // The accessors and Play methods use them without null checks.
        m_FairyAnimator = GetComponentInChildren<Animator>();
        m_Hover = GetComponentInChildren<Hover>();
        m_ParticleTrail = GetComponentInChildren<ParticleSystem>();
        SetBrushActive(false);
    }

    /// <summary>
    /// Plays the flight animation.
    /// </summary>
    public void PlayFlightAnimation()
    {
        SetBrushActive(false);
		// Moves the trail back under the default parent in case the wheel animation left it on the
		// tail.
		SetTrailParticleParent();
        PlayAnimation(ANIMATOR_FLYING);
        m_Hover.IsHovering = false;
        // Flight and the wheel are the two states that start the trail unconditionally; the others
        // stop it unless ForceParticles is set.
        m_ParticleTrail.Play();
    }

    /// <summary>
    /// Plays the idle animation.
    /// </summary>
    public void PlayIdleAnimation()
    {
        SetBrushActive(false);
		SetTrailParticleParent();
        PlayAnimation(ANIMATOR_IDLE);
        // Idle is the only state that turns hovering on.
        m_Hover.IsHovering = true;

        if (m_ForceParticles == false)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Plays the pointing to the right animation.
    /// </summary>
    public void PlayPointRightAnimation()
    {
        SetBrushActive(false);
		SetTrailParticleParent();
        PlayAnimation(ANIMATOR_POINT_RIGHT);
        m_Hover.IsHovering = false;
        if (m_ForceParticles == false)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Plays the pointing to the left animation.
    /// </summary>
    public void PlayPointLeftAnimation()
    {
        SetBrushActive(false);
		SetTrailParticleParent();
        PlayAnimation(ANIMATOR_POINT_LEFT);
        m_Hover.IsHovering = false;
        if (m_ForceParticles == false)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Plays the giggling animation.
    /// </summary>
    public void PlayGigglingAnimation(Action onDone = null)
    {
        SetBrushActive(false);
		SetTrailParticleParent();
        // Giggling leaves the hover flag as the previous state set it.
        PlayAnimation(ANIMATOR_GIGGLING);
        if (m_ForceParticles == false)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Plays the carnival game wheel animation.
    /// </summary>
    public void PlayWheelAnimation()
    {
        SetBrushActive(false);
        // The wheel is the only state that attaches the trail to the tail.
        SetTrailParticleParent(false);
        PlayAnimation(ANIMATOR_WHEEL);
        m_Hover.IsHovering = false;
        m_ParticleTrail.Play();
    }

    /// <summary>
    /// Plays the brush animation.
    /// </summary>
    public void PlayBrushAnimation()
    {
        // Brush is the only state that shows the brush object.
        SetBrushActive(true);
        SetTrailParticleParent();
        PlayAnimation(ANIMATOR_BRUSH);
        m_Hover.IsHovering = false;
        if (m_ForceParticles == false)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Resizes the fairy and all pieces accrodingly
    /// </summary>
    /// <param name="newScale">New scale.</param>
    public void Resize(Vector3 newScale)
    {
        // The ratio comes from the x axis alone, so scales are expected to be uniform. For
        // example, going from x 0.5 to x 1 gives a factor of 2, which doubles the hover distances,
        // the particle start sizes and the emitter radius.
        float factor = newScale.x / transform.localScale.x;
        transform.localScale = newScale;

        m_Hover.HorizontalFloatDistance *= factor;
        m_Hover.VerticalFloatDistance *= factor;
        // Unity's module structs write straight through to the particle system. MinMaxCurve is a
        // plain value, though, so the modified startSize has to be assigned back.
        ParticleSystem.MainModule particleMain = m_ParticleTrail.main;
        ParticleSystem.MinMaxCurve size = particleMain.startSize;
        size.constantMin *= factor;
        size.constantMax *= factor;
        particleMain.startSize = size;

        ParticleSystem.ShapeModule particleShape = m_ParticleTrail.shape;
        particleShape.radius *= factor;

        // The touch hint is optional and is looked up on each call; it gets the same factor.
        FairyGuideTouchHint touchHint = GetComponentInChildren<FairyGuideTouchHint>();
        if (touchHint != null)
        {
            touchHint.Resize(factor);
        }
    }

    public void EnableBody(bool enable)
    {
        if (m_Body != null)
        {
            m_Body.SetActive(enable);
        }
    }
    #endregion public functions

    #region private functions

    /// <summary>
    /// Plays the animation associated with this animation key.
    /// </summary>
    /// <param name="animKey">Animation key.</param>
    private void PlayAnimation(string animKey)
    {
        // Sets the requested bool first and then clears every other listed key, leaving exactly
        // one of them true.
        m_FairyAnimator.SetBool(animKey, true);

        foreach (string key in ANIMATOR_KEYS)
        {
            if (key != animKey)
            {
                m_FairyAnimator.SetBool(key, false);
            }
        }
    }

    /// <summary>
    /// When fairy is brushing, we need the brush to look like it's coming from the hand for juicy effect.
    /// </summary>
    /// <param name="enable"></param>
    private void SetBrushActive(bool enable)
    {
        if (m_Brush != null)
        {
            m_Brush.SetActive(enable);
        }       
    }

    private void SetTrailParticleParent(bool parentDefualt = true)
    { 
        // SetParent keeps the world position by default, so the next line resets the local
        // position to snap the trail onto the new parent's origin.
        m_ParticleTrail.transform.SetParent(parentDefualt ? m_ParticleDefaultParent : m_Tail);
        m_ParticleTrail.transform.localPosition = Vector3.zero;
    }

    #endregion private functions
}
