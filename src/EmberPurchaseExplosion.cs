using System;
using System.Collections.Generic;
using JalriZa.Extensions;
using TMPro;
using UnityEngine;

/// <summary>
/// Handles the Ember animation when explosing after a ember purchase.
/// </summary>
public class EmberPurchaseExplosion : MonoBehaviour
{
    /// <summary>
    /// The transform we want to steer the particles to.
    /// </summary>
    private Transform m_SteeringTarget;

    /// <summary>
    /// Runs the bounce, move and explosion for the purchased container.
    /// </summary>
    [SerializeField] 
    private EmberScaleAndBounce m_EmberScaleAndBounce;

    [Header("Positions")]
    [SerializeField] 
    private float m_MoveTimeSelected;
    
    [SerializeField] 
    private float m_MoveTimeNonSelected;
    
    [SerializeField] 
    private Transform m_OffscreenLeftTransform;
    
    [SerializeField] 
    private Transform m_OffscreenRightTransform;
    
    [Header("VFX")]
    private BouncyScale m_Bounce;

    [Header("SFX")]
    [SerializeField]
    private AudioClip m_Jingle;

    [SerializeField]
    private AudioClip m_PurchaseSuccessful;

    [SerializeField]
    private float m_FadeTime;

    private GameObject m_PurchasedItemContainer;
    private Action m_OnSequenceDone;
    private Action m_OnFirstEmberToTally;
    private List<GameObject> m_NonPurchasedContainers = new List<GameObject>();

    #region Helper Methods

    /// <summary>
    /// This function starts the animation for the Ember
    /// </summary>
    public void StartExplosionSequence(GameObject purchasedContainer, List<GameObject> nonPurchasedContainers, Transform steeringTarget, Action onDone = null, Action onFirstEmberToTally = null)
    {
        m_PurchasedItemContainer = purchasedContainer;
        // The caller's list is held by reference, not copied.
        m_NonPurchasedContainers = nonPurchasedContainers;
        m_SteeringTarget = steeringTarget;
        m_OnSequenceDone = onDone;
        m_OnFirstEmberToTally = onFirstEmberToTally;

        if (m_PurchasedItemContainer != null)
        {
            // Without a BouncyScale on the purchased container nothing plays, and neither callback
            // ever fires.
            m_Bounce = m_PurchasedItemContainer.GetComponentInChildren<BouncyScale>();
            
            if (m_Bounce != null)
            {   
                m_EmberScaleAndBounce.StartBouncyScale(m_Bounce, m_MoveTimeSelected, m_FadeTime, m_SteeringTarget, OnExplode, OnFirstParticleReachedTarget, OnLastParticleReachedTarget, OnScaleAndShake);
                MoveContainerOffScreen();
            }
        }
    }
    
    /// <summary>
    /// Moves the non purchased cards offscreen
    /// </summary>
    private void MoveContainerOffScreen()
    {   
        if (m_PurchasedItemContainer != null)
        {
	        // We want to move the left cards to the left off screen,
	        // leave the purchased card on screen,
	        // and move the right cards to the right off screen
	        for (int i = 0; i < m_NonPurchasedContainers.Count; i++)
	        {
		        // Cards right of the purchased card go right; those at or left of its x go left.
		        if (m_NonPurchasedContainers[i].transform.position.x > m_PurchasedItemContainer.transform.position.x)
		        {
			        m_EmberScaleAndBounce.MoveToPosition(m_NonPurchasedContainers[i],
				        m_OffscreenRightTransform.position, m_MoveTimeNonSelected);
		        }
		
		        else
		        {
			        m_EmberScaleAndBounce.MoveToPosition(m_NonPurchasedContainers[i],
				        m_OffscreenLeftTransform.position, m_MoveTimeNonSelected);
		        }
	        }   
        }
    }

    /// <summary>
    /// This function is called when the first particle is hitting the AC/HUD.
    /// So this should trigger the AC/HUD to add the amount of embers to the 
    /// total embers.
    /// </summary>
    private void OnFirstParticleReachedTarget()
    {
        // Expected to fire only once since target will only accept one.
        if (m_OnFirstEmberToTally != null)
        {
            m_OnFirstEmberToTally();
            // Cleared after the call so the tally runs once per sequence.
            m_OnFirstEmberToTally = null;
        }
    }
    
    /// <summary>
    /// This function is called when the last (nth) particle is hitting the AC/HUD.
    /// This should trigger the frontend logic to check the state of AC/HUD 
    /// and conclude the purchase.
    /// </summary>
    private void OnLastParticleReachedTarget()
    {
        // Expected to fire only for the last particle emited.
        if (m_OnSequenceDone != null)
        {
            m_OnSequenceDone();
            // Cleared so the purchase finishes once even if more particles arrive.
            m_OnSequenceDone = null;
        }
    }

    #region Getters
    
    /// <summary>
    /// Called when the ember explodes; plays the jingle and fades out the
    /// renderers and text of the purchased container.
    /// </summary>
    private void OnExplode()
    {
        AudioManager.Instance.PlayJingle(m_Jingle);

        // Fade renderer component on ember prefab
        List<Renderer> fadeTarget = new List<Renderer>(m_PurchasedItemContainer.GetComponentsInChildren<Renderer>());
        // Renderers fade to 0 over m_FadeTime, the same time passed on to the glow fade.
        StartCoroutine(FadeExtensions.FadeRenderer(fadeTarget, 0, m_FadeTime, null));

        // Fade textmeshpro component
        TextMeshPro emberText = m_PurchasedItemContainer.GetComponentInChildren<TextMeshPro>();
        // The text fade takes time before the target alpha, the reverse argument order of
        // FadeRenderer.
        StartCoroutine(FadeExtensions.FadeTextMeshPro(emberText, m_FadeTime, 0, null));
    }
    
    /// <summary>
    /// This function is called when it is time to play the end ember sound.
    /// </summary>
    private void OnScaleAndShake()
    {
        AudioManager.Instance.PlaySFX(m_PurchaseSuccessful);
    }
    #endregion
    #endregion
}
