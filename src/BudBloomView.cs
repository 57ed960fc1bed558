using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Payoff view over the blurred treetop where the bud of the achievement just earned blooms. The
/// payoff is resumed when it opens, and the view closes itself once the bloom has played.
/// </summary>
public class BudBloomView : View
{
    private const string BLUR_TEXTURE_KEY = "BlurTexture";
    private const string CLOSE_ACTION = "CLOSE";

    [SerializeField]
    private Renderer m_Background;

    [SerializeField]
    private Animation m_BloomAnimation;

    /// <summary>
    /// Time the bloom stays on screen when there is no clip to time it.
    /// </summary>
    [SerializeField]
    private float m_BloomTime = 3f;

    private Timer m_BloomTimer = new Timer(0f);

    private void Update()
    {
        m_BloomTimer.Update();
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        if (m_Background != null && parameters != null && parameters.ContainsKey(BLUR_TEXTURE_KEY))
        {
            m_Background.material.mainTexture = parameters[BLUR_TEXTURE_KEY] as Texture;
        }
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        float bloomTime = m_BloomTime;

        if (m_BloomAnimation != null && m_BloomAnimation.clip != null)
        {
            m_BloomAnimation.Play();
            bloomTime = m_BloomAnimation.clip.length;
        }

        m_BloomTimer.IsHandlingPauseManager = true;
        m_BloomTimer.m_OnDone = OnBloomDone;
        m_BloomTimer.Start(bloomTime);

        PayoffController.ResumePayoff();
    }

    private void OnBloomDone()
    {
        // The treetop beneath resumes the payoff when it gets the focus back.
        FlowManager.Instance.TriggerAction(CLOSE_ACTION);
    }
}
