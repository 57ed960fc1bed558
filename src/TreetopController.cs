using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The living treetop: its animated parts, one branch per progression state (the branches of the
/// states reached are shown), the birds and the branch complete effects.
/// </summary>
public class TreetopController : MonoBehaviour
{
    #region Inspector Variables
    [Header("Animation")]
    [SerializeField]
    private List<Animator> m_Animators = new List<Animator>();
    [SerializeField]
    private List<ParticleSystem> m_AmbientParticles = new List<ParticleSystem>();

    /// <summary>
    /// One per progression state above 0, in order.
    /// </summary>
    [Header("Branches")]
    [SerializeField]
    private List<GameObject> m_Branches = new List<GameObject>();
    [SerializeField]
    private BranchCompleteVFXController m_BranchCompleteVFX;

    [Header("Birds")]
    [SerializeField]
    private ParticleSystem m_BirdParticle;

    [Header("Fairy")]
    [SerializeField]
    private Transform m_FairyPayoffAnchor;
    #endregion

    #region Member Variables
    private int m_ProgressionState;
    #endregion

    #region Properties
    #endregion

    #region Public Functions
    public void Initialize(int progressionState, bool isPaused)
    {
        m_ProgressionState = progressionState;

        for (int i = 0; i < m_Branches.Count; i++)
        {
            if (m_Branches[i] != null)
            {
                m_Branches[i].SetActive(i < progressionState);
            }
        }

        Pause(isPaused);
    }

    /// <summary>
    /// Stops or restarts the treetop's animation and particles.
    /// </summary>
    public void Pause(bool isPaused)
    {
        SetAnimationSpeed(isPaused ? 0f : 1f);

        foreach (ParticleSystem particles in m_AmbientParticles)
        {
            if (particles == null)
            {
                continue;
            }

            if (isPaused)
            {
                particles.Pause();
            }
            else
            {
                particles.Play();
            }
        }

        if (isPaused && m_BranchCompleteVFX != null)
        {
            m_BranchCompleteVFX.PauseParticles();
        }
    }

    /// <summary>
    /// Slows the animation down to a stop over the given time, then pauses and calls onPaused.
    /// </summary>
    public IEnumerator GradualPause(float time, Action onPaused)
    {
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            SetAnimationSpeed(1f - t / time);
            yield return null;
        }

        Pause(true);

        if (onPaused != null)
        {
            onPaused();
        }
    }

    public Vector3 GetFairyPayoffPosition()
    {
        return m_FairyPayoffAnchor != null ? m_FairyPayoffAnchor.position : transform.position;
    }

    public void PlayBirdParticle()
    {
        if (m_BirdParticle != null)
        {
            m_BirdParticle.Play();
        }
    }

    /// <summary>
    /// Shows the branches of the progression state reached since the treetop was initialized.
    /// </summary>
    public void ShowBranches()
    {
        m_ProgressionState = AchievementManager.Instance.GetProgressionState();

        for (int i = 0; i < m_Branches.Count && i < m_ProgressionState; i++)
        {
            if (m_Branches[i] != null)
            {
                m_Branches[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plays the branch complete effects of the character of the payoff.
    /// </summary>
    public void StartBranchCompletePayoff()
    {
        if (m_BranchCompleteVFX != null && PayoffController.PayoffCharacter != null)
        {
            m_BranchCompleteVFX.StartPayoff(PayoffController.PayoffCharacter);
        }
    }
    #endregion

    #region Private Functions
    private void SetAnimationSpeed(float speed)
    {
        foreach (Animator animator in m_Animators)
        {
            if (animator != null)
            {
                animator.speed = speed;
            }
        }
    }
    #endregion
}
