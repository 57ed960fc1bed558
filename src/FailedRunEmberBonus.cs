/*
 * Shows the embers collected on a failed run: an ember icon pops in with "+N", waits, then drains
 * the number to zero before fading out. Initialize must come first; it stores the count and hides
 * everything instantly. IntroSequence then fades and scales the elements in and uses m_Timer to
 * schedule the next step. The owner receives the start count through onEmbersRewarded, and
 * onComplete when fading out begins.
 */
using System;
using System.Collections;
using JalriZa.Extensions;
using UnityEngine;

public class FailedRunEmberBonus : MonoBehaviour
{
    private const float PLUS_DELAY = 0.25f;
    private const float NUMBER_DELAY = 0.5f;
    private const float EMBER_SCALE_UP_TIME = 0.75f;
    private const float EMBER_SHOW_TIME = 2.5f;
    private const float FADE_TIME = 0.5f;
    private const float NO_EMBER_DELAY = 3f;

    private System.Action<int> m_OnEmbersRewarded;
    private System.Action m_OnComplete;

    [SerializeField] private LandanoSprite m_EmberSprite;
    [SerializeField] private LandanoSprite m_BackdropSprite;
    [SerializeField] private TextMesh m_PlusText;
    [SerializeField] private TextMesh m_NumberText;
    
    /// <summary>
    /// True only while the number counts down; Update clears it on reaching zero.
    /// </summary>
    private bool m_IsDepleting;
    private float m_CurrentEmberCount;
    private int m_StartEmberCount;
    private Timer m_Timer = new Timer(0f);

    private void Update()
    {
        // While paused, both the drain and the timer stop.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_IsDepleting)
        {
            // The drain removes the start count per EMBER_SCALE_UP_TIME, so any amount empties in
            // 0.75 s. For 100 embers at 0.015 s per frame, that is 2 per frame. The clamp makes
            // the exact zero check below reachable.
            m_CurrentEmberCount = Mathf.Max(0, m_CurrentEmberCount - (m_StartEmberCount * (Time.deltaTime / EMBER_SCALE_UP_TIME)));
            m_NumberText.text = Mathf.FloorToInt(m_CurrentEmberCount).ToString();

            if (m_CurrentEmberCount == 0)
            {
                m_IsDepleting = false;
                FadeOutBonus();
            }
        }

        m_Timer.Update();
    }

    public void Initialize(int numEmbers)
    {
        m_NumberText.text = numEmbers.ToString();

        m_CurrentEmberCount = numEmbers;
        m_StartEmberCount = numEmbers;

        // Zero-time fades to alpha 0 and a zero scale hide the elements until IntroSequence.
        StartCoroutine(m_EmberSprite.FadeLandanoSprite(0f, 0f, null));
        m_EmberSprite.transform.localScale = Vector3.zero;

        StartCoroutine(m_PlusText.FadeTextMesh(0f, 0f, 0f));
        StartCoroutine(m_NumberText.FadeTextMesh(0f, 0f, 0f));
    }

    public void IntroSequence(Action<int> onEmbersRewarded, Action onComplete = null)
    {
        m_OnEmbersRewarded = onEmbersRewarded;
        m_OnComplete = onComplete;

        StartCoroutine(m_EmberSprite.FadeLandanoSprite(FADE_TIME, 1f, null));
        ScaleInEmber();
        // The plus and the number fade in staggered, after 0.25 s and 0.5 s.
        StartCoroutine(m_PlusText.FadeTextMesh(PLUS_DELAY, 1f, FADE_TIME));
        StartCoroutine(m_NumberText.FadeTextMesh(NUMBER_DELAY, 1f, FADE_TIME));

        // With no embers there is nothing to drain or reward, so after 4 s the bonus just fades
        // out.
        if (m_StartEmberCount == 0)
        {
            m_Timer.m_OnDone = FadeOutBonus;
            m_Timer.Start(4f);
        }
        else
        {
            m_Timer.m_OnDone = OnCollectedEmbersShown;
            m_Timer.Start(EMBER_SHOW_TIME);
        }
    }

    private void ScaleInEmber()
    {
        Hashtable ht = new Hashtable();
        ht.Add("scale", Vector3.one);
        ht.Add("time", EMBER_SCALE_UP_TIME);
        ht.Add("easetype", iTween.EaseType.easeOutBack);
        iTween.ScaleTo(m_EmberSprite.gameObject, ht);
    }

    private void OnCollectedEmbersShown()
    {
        m_IsDepleting = true;
        
        if (m_OnEmbersRewarded != null)
        {
            // The owner is told the full start count before the drain begins.
            m_OnEmbersRewarded(m_StartEmberCount);
        }
    }

    private void FadeOutBonus()
    {
        StartCoroutine(m_EmberSprite.FadeLandanoSprite(FADE_TIME, 0f, null));
        StartCoroutine(m_PlusText.FadeTextMesh(0f, 0f, FADE_TIME));
        StartCoroutine(m_NumberText.FadeTextMesh(0f, 0f, FADE_TIME));

        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
    }
}
