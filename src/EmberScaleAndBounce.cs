using System;
using System.Collections;
using JalriZa.Extensions;
using TMPro;
using UnityEngine;

/// <summary>
/// This class handles the the Ember animation for expoding the Amount when 
/// purhcasing an item.
/// </summary>
public class EmberScaleAndBounce : MonoBehaviour
{
    [SerializeField] 
    private Transform m_CenteredTransform;

    [Header("Particles")]
    [SerializeField] 
    private ParticleSystem m_EmberParticles;

    [SerializeField] 
    private SteeredParticles m_ParticleSteering;

    /// <summary>
    /// The transform we want to steer the particles to.
    /// </summary>
    private Transform m_SteeringTarget;
    
    [Header("FX")]
    [SerializeField]  
    private ParticleSystem m_ExplosionParticles;
    
    [Space(10)]
    [SerializeField] 
    private GameObject m_GlowShine;
    
    [SerializeField] 
    private float m_GlowTime;
    
    [SerializeField] 
    private Vector3 m_GlowScale;

    [Space(10)]
    [SerializeField] 
    private float m_GrowShakeTime;

    [SerializeField] 
    private Vector3 m_GrowScale;

    [SerializeField] 
    private Vector3 m_Shake;

    [Space(10)]
    [SerializeField] 
    private float m_ExplodeTime;

    [SerializeField] 
    private Vector3 m_ExplodeScale;
    
    // Offsetting the position due to FX being Z=0.
    private static readonly Vector3 FX_OFFSET = new Vector3(0, 0, -5);
    
    private BouncyScale m_Bounce;
    private float       m_MoveTime;
    private float       m_FadeTime = .4f;

    private Action m_OnExplode;
    private Action m_OnFirstparticleReached;
    private Action m_OnLastParticleReached;
    private Action m_OnScaleAndShake;
    
    /// <summary>
    /// Matches the signature of the particle reach callbacks below.
    /// </summary>
    public delegate void OnEventComplete(params object[] parameters);
    #region Helper Methods

    protected void Awake()
    {
        // The glow starts at zero scale so it stays invisible until Explode scales it up.
        m_GlowShine.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// This function starts the bouncy animation
    /// </summary>
	public void StartBouncyScale(BouncyScale bounce, float moveTime, float fadeTime, Transform steeringTarget, Action onExplode = null, Action onFirstparticleReached = null, Action onLastparticleReached = null, Action onScaleAndShake = null)
    {
        m_Bounce = bounce;
        m_MoveTime = moveTime;
        m_FadeTime = fadeTime;
        m_SteeringTarget = steeringTarget;
        m_OnExplode = onExplode;
        m_OnFirstparticleReached = onFirstparticleReached;
        m_OnLastParticleReached = onLastparticleReached;
        m_OnScaleAndShake = onScaleAndShake;

        // The chain is bounce, move to centre, scale and shake, explode, then particles reach the
        // target.
        m_Bounce.StartBounce(OnBounceDone);
    }

    /// <summary>
    /// This function is called when the 
    /// bounce animation is complete
    /// </summary>
    public void OnBounceDone()
    {
        // iTween calls ScaleAndShake by name on this component's object, so the method must stay
        // public on this class.
        MoveToPosition(m_Bounce.gameObject, m_CenteredTransform.position, m_MoveTime, ScaleAndShake, gameObject);
        iTween.RotateTo(m_Bounce.gameObject, Vector3.zero, m_MoveTime);
    }

    /// <summary>
    /// This function moves the passed Container
    /// to the destination vector
    /// </summary>
    public void MoveToPosition(GameObject obj, Vector3 position, float time, Action onComplete = null, GameObject onCompleteTarget = null)
    {
        // Keeps the object's own depth so only x and y move.
        position.z = obj.transform.position.z;

        Hashtable hash = new Hashtable();
        hash.Add("position", position);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.linear);
        if (onComplete != null)
        {
	        // iTween calls the completion by method name on the target, so onComplete must be a
	        // method on the target object, not a lambda.
	        hash.Add("oncomplete", onComplete.Method.Name);
	        // With no target given, the name is called on the moved object itself.
	        hash.Add("oncompletetarget", onCompleteTarget != null ? onCompleteTarget : obj);
        }
        
        iTween.MoveTo(obj, hash);
    }

    /// <summary>
    /// This applies an additional scale to the passed object
    /// </summary>
    public void ScaleAndShake()
    {
        Hashtable hash = new Hashtable();
        hash.Add("scale", m_GrowScale);
        hash.Add("time", m_GrowShakeTime);
        hash.Add("easetype", iTween.EaseType.linear);
        // Explode is called by name on this object when the grow scale ends.
        hash.Add("oncomplete", new Action(Explode).Method.Name);
        hash.Add("oncompletetarget", gameObject);

        iTween.ScaleTo(m_Bounce.gameObject, hash);
        // Shake runs alongside the grow for the same time.
        iTween.ShakePosition(m_Bounce.gameObject, m_Shake, m_GrowShakeTime);   
        
        if (m_OnScaleAndShake != null)
        {
            m_OnScaleAndShake();
            // Cleared so the success sound plays once even if ScaleAndShake is run again.
            m_OnScaleAndShake = null;
        }
    }

    /// <summary>
    /// This fires the particles and fades the container
    /// </summary>
    public void Explode()
    {
        if (m_OnExplode != null)
        {
            m_OnExplode();
        }

        Hashtable hash = new Hashtable();
        hash.Add("scale", m_ExplodeScale);
        hash.Add("time", m_ExplodeTime);
        hash.Add("easetype", iTween.EaseType.easeOutQuad);

        iTween.ScaleTo(m_Bounce.gameObject, hash);

        // This fires the glow.
        m_GlowShine.transform.position = transform.position + FX_OFFSET;
        // The same hashtable is reused with the glow's scale and time; easing stays easeOutQuad.
        hash["scale"] = m_GlowScale;
        hash["time"] = m_GlowTime;

        iTween.ScaleTo(m_GlowShine, hash);
        // The glow fades over the fade time given to StartBouncyScale, 0.4 seconds before that is
        // first called.
        StartCoroutine(FadeExtensions.FadeRenderer(m_GlowShine.GetComponentInChildren<Renderer> (), 0, m_FadeTime, null));

        // This fires the explode.
        m_ExplosionParticles.transform.position = transform.position + FX_OFFSET;
        // The FX sit 5 units nearer the camera on z so they draw in front of the container.
        m_ExplosionParticles.Play();
        
        // Particles steer to the target; with no target they head to the world origin.
        m_EmberParticles.Play();
        
        // Initialize the steered particles.
        m_ParticleSteering.Initialize(m_SteeringTarget == null ? Vector3.zero : m_SteeringTarget.transform.position, false, OnFirstParticleReachedTarget, OnLastParticleReachedTarget);
    }

    /// <summary>
    /// Called when the first particle is reaching the target.
    /// </summary>
    /// <param name="parametersv">Event parameters.</param>
    private void OnFirstParticleReachedTarget(params object[] parametersv)
    {
        if (m_OnFirstparticleReached != null)
        {
            m_OnFirstparticleReached();
            // Cleared after the first call so the first particle triggers the tally once.
            m_OnFirstparticleReached = null;
        }
    }

    /// <summary>
    /// Called when the last (nth) particle is reaching target.
    /// </summary>
    /// <param name="parameters">Event parameters.</param>
    private void OnLastParticleReachedTarget(params object[] parameters)
    {
        if (m_OnLastParticleReached != null)
        {
            m_OnLastParticleReached();
            m_OnLastParticleReached = null;
        }
    }
    #endregion
}
