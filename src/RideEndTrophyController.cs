/*
 * Builds a vertical stack of trophy banners under the container and animates it onto the screen.
 * It first uses trophies newly completed this ride, then tops up with progressed trophies ranked
 * by how far they moved. Initialize creates and places the banners below m_BottomTransform.
 * MoveTrophiesOnScreen then slides each banner up by the gap between the top and bottom
 * transforms, with staggered starts. When the last banner arrives, the progress bars of unfinished
 * trophies fill. Every banner's description receives the same text material field by reference,
 * and OnDestroy destroys that material.
 */
using System;
using System.Collections;
using DraleTro.Common.Runtime;
using TelraTia.Extensions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles displaying the trophies that the player has recently completed, animating
/// them in before displaying their progress.
/// </summary>
public class RideEndTrophyController : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Duration of each banner's slide onto the screen.
    /// </summary>
    private const float TROPHY_INITIAL_MOVE_TIME = 0.75f;

    private const float TROPHY_INITIAL_MOVE_UP_TIME = 0.5f;

    /// <summary>
    /// Per-banner start stagger: banner i waits i times this value.
    /// </summary>
    private const float TROPHY_DELAY_MULTIPLIER = 0.15f;

    private const float SCALE_AND_TRANSLATE_TIME = 0.5f;

    private const float REWARD_WAIT_TIME = 1.5f;

    private const float EMBER_REWARD_TIME = 1.75f;

    private const float REWARD_DISMISS_TIME = 0.5f;
    #endregion // Constants

    #region Inspector Variables
    #region Setup
    [Header("Setup")]
    [SerializeField]
    private PayoffTrophyBanner m_TrophyBannerBase = null;

    [Space]
    [SerializeField]
    private Transform m_TopTransform = null;

    [SerializeField]
    private Transform m_BottomTransform = null;

    [SerializeField]
    private Transform m_TrophyContainer = null;

    [SerializeField]
    private float m_BufferBetweenTrophies = 0f;
    /// <summary>
    /// Taken from the first banner and used to space every banner.
    /// </summary>
    private float m_TrophyHeight = 0f;
    #endregion // Setup

    #region SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip m_TrophyUpSFX = null;
    #endregion // SFX
    #endregion // Inspector Variables


    #region Member Variables
    /// <summary>
    /// Passed by reference to each banner's description, so a material set during one banner's
    /// setup is seen by the banners after it.
    /// </summary>
    private Material m_ScrollingTextMaterial = null;

    private List<PayoffTrophyBanner> m_AllTrophies = new List<PayoffTrophyBanner>();
    #endregion // Member Variables

    /// <summary>
    /// Resources cleanup. Destroys cloned material if one was set up.
    /// </summary>
    private void OnDestroy()
    {
        iTween.Stop(gameObject, true);

        if (m_ScrollingTextMaterial != null)
        {
            Destroy(m_ScrollingTextMaterial);
            m_ScrollingTextMaterial = null;
        }
    }

    #region Initialization
    /// <summary>
    /// Initializing the trophies to show.
    /// </summary>
    /// <param name="numTrophies">Number of trophies to
    /// show. Should be in PayoffHelper.NUM_TROPHIES_TO_SHOW.</param>
    public void Initialize(int numTrophies)
    {
        if (m_TrophyBannerBase == null)
        {
            Debug.LogError("Could not load trophy banner base. Trophy sequence will be skipped.");
            return;
        }

        PayoffTrophyBanner trophyBanner = null;

        int currentCount = 0;
        // Both loops stop at numTrophies. For example, with numTrophies 3 and one new trophy, one
        // new banner is made and the second loop adds at most two progressed ones.
        for (int trophyIndex = 0; trophyIndex < PayoffController.NewTrophies.Count && currentCount < numTrophies;
            ++currentCount, ++trophyIndex)
        {
            trophyBanner = Instantiate(m_TrophyBannerBase);

            trophyBanner.Initialize(PayoffController.NewTrophies[trophyIndex]);

            trophyBanner.Description.SetTextMaterial(ref m_ScrollingTextMaterial);

            m_AllTrophies.Add(trophyBanner);
        }

        // The counter carries over from the first loop, so progressed trophies only fill the slots
        // the new ones left.
        if (currentCount < numTrophies)
        {
            // Show progressed trophies.
            List<TrophySystem.Trophy> progressedTrophies = TrophySystem.TrophyManager.Instance.GetProgressedTrophies();

            progressedTrophies.Sort(ProgressionTrophySort);

            for (int trophyIndex = 0; trophyIndex < progressedTrophies.Count && currentCount < numTrophies;
                ++currentCount, ++trophyIndex)
            {
                trophyBanner = Instantiate(m_TrophyBannerBase);

                trophyBanner.Initialize(progressedTrophies[trophyIndex]);

                trophyBanner.Description.SetTextMaterial(ref m_ScrollingTextMaterial);

                // The progress bar starts from the completion the trophy had before the ride, so
                // FillProgressBar can animate the gain.
                trophyBanner.SetProgression(PayoffController.InitialTrophyCompletion[progressedTrophies[trophyIndex].Id]);
                m_AllTrophies.Add(trophyBanner);
            }
        }

        Vector3 newPosition = Vector3.zero;

        for (int i = 0; i < m_AllTrophies.Count; ++i)
        {
            if(i == 0)
            {
                m_TrophyHeight = GetTrophyHeight(m_AllTrophies[i].gameObject);
            }
            m_AllTrophies[i].transform.parent = m_TrophyContainer;

            newPosition = m_BottomTransform.position;
            // Banner i sits i times (height plus buffer) below the bottom transform. With a height
            // of 2 and a buffer of 0.5, banners sit 0, 2.5 and 5 units down.
            newPosition.y -= m_TrophyHeight * i + m_BufferBetweenTrophies * i;
            m_AllTrophies[i].transform.position = newPosition;
            int guiLayer = LayerMask.NameToLayer("GUI");
            m_AllTrophies[i].gameObject.ChangeLayersRecursively(guiLayer);
        }
    }
    #endregion

    #region Trophy Reveal And Progression
    /// <summary>
    /// Public call to start animating trophies onto the screen.
    /// </summary>
    public void MoveTrophiesOnScreen()
    {
        InitialMoveUp();
    }

    /// <summary>
    /// Returns the height of a trophy recursively by the renderers it has.
    /// </summary>
    /// <param name="trophy">Trophy to get its height.</param>
    /// <returns>Trophy's height.</returns>
    private float GetTrophyHeight(GameObject trophy)
    {
        // Measures the union of all child renderer bounds, so the height covers the whole banner.
        // Returns zero when there are no renderers.
        Renderer[] allTrophyRenderers = trophy.GetComponentsInChildren<Renderer>();
        if(allTrophyRenderers.Length > 0)
        {
            Bounds bounds = allTrophyRenderers[0].bounds;

            for (int i = 1; i < allTrophyRenderers.Length; ++i)
            {
                bounds.Encapsulate(allTrophyRenderers[i].bounds);
            }
            return bounds.size.y;
        }

        return 0f;
    }

    /// <summary>
    /// Goes through and moves up each trophy by the screen amount.
    /// </summary>
    private void InitialMoveUp()
    {
        Hashtable moveHashtable = new Hashtable();
        // Every banner moves by the same amount, so the stack keeps its spacing as it rises.
        moveHashtable.Add("amount", new Vector3(0, m_TopTransform.position.y - m_BottomTransform.position.y, 0));
        moveHashtable.Add("time", TROPHY_INITIAL_MOVE_TIME);
        moveHashtable.Add("easetype", iTween.EaseType.easeOutBack);
        // onstart fires for each banner, so the sound plays once per banner.
        moveHashtable.Add("onstart", "PlayTrophyPanelMoveUpSFX");
        moveHashtable.Add("onstarttarget", gameObject);

        for (int i = 0; i < m_AllTrophies.Count; ++i)
        {
            // One hashtable is reused and only the delay is overwritten per banner. With three
            // banners the delays are 0, 0.15 and 0.3.
            moveHashtable["delay"] = (i * TROPHY_DELAY_MULTIPLIER);

            // The last banner starts latest and all slides last equally long, so its completion
            // marks the end of the whole reveal. The callback key is added only once, on that
            // iteration. With no banners, no tween runs and the progression is never shown.
            if(i == m_AllTrophies.Count - 1)
            {
                moveHashtable.Add("oncomplete", "ShowTrophyProgression");
                moveHashtable.Add("oncompletetarget", gameObject);
            }

            iTween.MoveBy(m_AllTrophies[i].gameObject, moveHashtable);
        }
    }

    /// <summary>
    /// Plays the trophy move up sfx.
    /// </summary>
    private void PlayTrophyPanelMoveUpSFX()
    {
        AudioManager.Instance.PlaySFX(m_TrophyUpSFX);
    }

    /// <summary>
    /// Shows the trophy progression after the trophies are revealed.
    /// </summary>
    private void ShowTrophyProgression()
    {
        for (int i = 0; i < m_AllTrophies.Count; ++i)
        {
            // Completed trophies are skipped, so only bars with room to fill are animated.
            if (m_AllTrophies[i].CompletionRatio < 1.0f)
            {
                m_AllTrophies[i].FillProgressBar();
            }
        }
    }

    /// <summary>
    /// Sorting method for comparing two trophies.
    /// </summary>
    /// <param name="x">First trophy to compare.</param>
    /// <param name="y">Second trophy to compare.</param>
    /// <returns>-1 if x, 1 if y, 0 if neither.</returns>
    private int ProgressionTrophySort(TrophySystem.Trophy x, TrophySystem.Trophy y)
    {
        // Sorts in descending order of progress gained this ride, and breaks ties by the higher
        // current completion. For example, x moving from 0.2 to 0.5 (gain 0.3) comes before y
        // moving from 0.6 to 0.8 (gain 0.2).
        if (x != null && PayoffController.InitialTrophyCompletion.ContainsKey(x.Id) &&
            y != null && PayoffController.InitialTrophyCompletion.ContainsKey(y.Id))
        {
            float xProgressed = x.CompletionRatio - PayoffController.InitialTrophyCompletion[x.Id];
            float yProgressed = y.CompletionRatio - PayoffController.InitialTrophyCompletion[y.Id];

            if (xProgressed > yProgressed)
            {
                return -1;
            }
            else if (xProgressed == yProgressed)
            {
                if (x.CompletionRatio > y.CompletionRatio)
                {
                    return -1;
                }
                else if (x.CompletionRatio == y.CompletionRatio)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            // When either trophy has no recorded starting completion, an error is logged and the
            // pair counts as equal.
            Debug.LogError("Could not find key " + x.Id + " or " + y.Id + ".");
        }

        return 0;
    }
    #endregion // Trophy Reveal And Progression
}
