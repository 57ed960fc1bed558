using System.Collections;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// A panel that slides between its displayed position and a hidden one, off by m_HiddenOffset.
/// PanelAnimationComplete hears each finished show (false) or hide (true).
/// </summary>
public class UIPanel : MonoBehaviour
{
    public delegate void PanelAnimationCompleteDelegate(bool isHidden);

    [SerializeField] protected Vector3 m_HiddenOffset = new Vector3(0f, -1000f, 0f);
    [SerializeField] protected float m_AnimationTime = 0.5f;

    protected Vector3 m_DisplayedPosition;
    protected PanelAnimationCompleteDelegate m_PanelAnimationCompleteDelegate;

    private bool m_IsInitialized;
    private bool m_IsHidden;
    private StoppableCoroutine m_Animation;

    public PanelAnimationCompleteDelegate PanelAnimationComplete
    {
        get { return m_PanelAnimationCompleteDelegate; }
        set { m_PanelAnimationCompleteDelegate = value; }
    }

    public bool IsHidden
    {
        get { return m_IsHidden; }
    }

    protected virtual void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Takes the current local position as the displayed one; only the first call counts.
    /// </summary>
    public void Initialize()
    {
        if (!m_IsInitialized)
        {
            m_IsInitialized = true;
            m_DisplayedPosition = transform.localPosition;
        }
    }

    public void Show(bool slideIn = true, bool animate = true)
    {
        Initialize();
        m_IsHidden = false;
        gameObject.SetActive(true);

        if (slideIn && animate)
        {
            transform.localPosition = m_DisplayedPosition + m_HiddenOffset;
        }

        MoveTo(m_DisplayedPosition, animate ? m_AnimationTime : 0f);
    }

    public void Hide(bool slideIn = true, bool animate = true)
    {
        Hide(animate ? m_AnimationTime : 0f, slideIn);
    }

    /// <summary>
    /// Hides over the given time; without slideIn the panel stays where it is.
    /// </summary>
    public void Hide(float time, bool slideIn = true)
    {
        Initialize();
        m_IsHidden = true;
        MoveTo(slideIn ? m_DisplayedPosition + m_HiddenOffset : transform.localPosition, time);
    }

    /// <summary>
    /// Hides at once without telling PanelAnimationComplete.
    /// </summary>
    public void HideImmediate()
    {
        Initialize();
        StopAnimation();
        m_IsHidden = true;
        transform.localPosition = m_DisplayedPosition + m_HiddenOffset;
    }

    private void MoveTo(Vector3 target, float time)
    {
        StopAnimation();

        if (time > 0f && isActiveAndEnabled)
        {
            m_Animation = this.StartStoppableCoroutine(Animate(target, time), true);
        }
        else
        {
            transform.localPosition = target;
            OnAnimationComplete();
        }
    }

    private IEnumerator Animate(Vector3 target, float time)
    {
        Vector3 start = transform.localPosition;

        for (float t = 0f; t < 1f; t += Time.deltaTime / time)
        {
            // Eases out: fast at first, slowing into place.
            transform.localPosition = Vector3.Lerp(start, target, 1f - (1f - t) * (1f - t));
            yield return null;
        }

        transform.localPosition = target;
        m_Animation = null;
        OnAnimationComplete();
    }

    private void StopAnimation()
    {
        if (m_Animation != null)
        {
            m_Animation.Stop();
            m_Animation = null;
        }
    }

    private void OnAnimationComplete()
    {
        if (m_PanelAnimationCompleteDelegate != null)
        {
            m_PanelAnimationCompleteDelegate(m_IsHidden);
        }
    }
}
