/*
 * Scrolls a set of texture scrollers together, feeding each the same per-frame offset step
 * measured in texture cycles, where 1 is one full repeat. Update advances the offset while
 * scrolling, then checks whether a pending stop has run out of distance. StopScrolling either
 * halts at once or lets scrolling continue until the summed vertical offset reaches the next whole
 * cycle, clamping the last step to land exactly there. A stop callback is run once when scrolling
 * halts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallaxScrollController : MonoBehaviour
{
    private bool m_IsScrolling;
    private bool m_StopOnNextCycle;
    private float m_RemainingOffsetBeforeStop;
    private System.Action m_OnScrollerStoppedCallback;

    [Header("Scrollers")]
    [SerializeField] protected List<ParallaxTextureScroller> m_ParallaxScrollers = new List<ParallaxTextureScroller>();

    [SerializeField] protected float m_TextureWidth = 1366;
    [SerializeField] protected float m_TextureHeight = 1536;
    [SerializeField] protected float m_VerticalTextureTiling = 1;

    private float m_HorizontalCyclesPerSecond = 1;
    private float m_VerticalCyclesPerSecond = 1;

    private Vector2 m_TotalOffset = Vector2.zero;

    public float ScrollWidth { get { return m_TextureWidth; } }
    /// <summary>
    /// Height of one vertical tile, e.g. 1536 / 2 = 768 when the texture repeats twice.
    /// </summary>
    public float ScrollHeight { get { return m_TextureHeight / m_VerticalTextureTiling; } }

    public bool StopOnNextCycle { get { return m_StopOnNextCycle; } }

    #region MonoBehaviour Functions

    void Update()
    {
        if (m_IsScrolling)
            UpdateOffset();

        if (m_StopOnNextCycle && m_RemainingOffsetBeforeStop <= 0)
            OnScrollerStopped();
    }

    #endregion

    public void StartScrolling()
    {
        // Resumes with whatever speeds were last set, 1 cycle per second on each axis by default.
        m_IsScrolling = true;
    }

    public void StartScrolling(float horizontalCyclesPerSecond, float verticalCyclesPerSecond, float initialHorizontalOffset = 0, float initialVerticalOffset = 0)
    {
        m_IsScrolling = true;

        m_HorizontalCyclesPerSecond = horizontalCyclesPerSecond;
        m_VerticalCyclesPerSecond = verticalCyclesPerSecond;

        // The initial offsets are added on top of one frame's normal step.
        UpdateOffset(initialHorizontalOffset, initialVerticalOffset);
    }

    public void StopScrolling(bool stopOnNextVerticalCycle = true, System.Action onDone = null)
    {
        m_OnScrollerStoppedCallback = onDone;
        m_StopOnNextCycle = stopOnNextVerticalCycle;

        // With no vertical speed the next cycle boundary would never be reached, so the stop
        // happens at once.
        if (m_StopOnNextCycle && m_VerticalCyclesPerSecond != 0)
        {
            // Distance to the next whole cycle, e.g. total y 2.3 gives 0.7; an exact boundary such
            // as 3.0 gives a full 1.
            m_RemainingOffsetBeforeStop = 1 - Mathf.Abs(m_TotalOffset.y) % 1;
        }
        else
        {
            OnScrollerStopped();
        }
    }

    public void ResetOffset()
    {
        foreach (ParallaxTextureScroller scroller in m_ParallaxScrollers)
        {
            scroller.ResetOffset();
        }
    }

    private void UpdateOffset(float extraHorizontalOffset = 0, float extraVerticalOffset = 0)
    {
        float horizontalOffset = Time.deltaTime * m_HorizontalCyclesPerSecond + extraHorizontalOffset;
        float verticalOffset = Time.deltaTime * m_VerticalCyclesPerSecond + extraVerticalOffset;

        Vector2 offset = new Vector2(horizontalOffset, verticalOffset);

        if(m_StopOnNextCycle)
        {
            // Shortens the final step to land exactly on the boundary, e.g. 0.05 remaining and a
            // 0.1 step gives 0.05.
            if(m_RemainingOffsetBeforeStop - Mathf.Abs(offset.y) < 0)
                offset.y = offset.y > 0 ? m_RemainingOffsetBeforeStop : -m_RemainingOffsetBeforeStop;

            m_RemainingOffsetBeforeStop = Mathf.Max(0, m_RemainingOffsetBeforeStop - Mathf.Abs(offset.y));
        }

        foreach (ParallaxTextureScroller scroller in m_ParallaxScrollers)
        {
            scroller.UpdateOffset(offset);
        }

        // Unscaled running total, used only to find the next cycle boundary.
        m_TotalOffset += offset;
    }

    private void OnScrollerStopped()
    {
        m_IsScrolling = false;
        m_StopOnNextCycle = false;

        if(m_OnScrollerStoppedCallback != null)
        {
            m_OnScrollerStoppedCallback();
            // Cleared after the call so the callback runs at most once per stop.
            m_OnScrollerStoppedCallback = null;
        }
    }
}
