/*
 * Starts the brush animation after the base look-at setup, or finishes at once if there is no
 * fairy.
 */
using UnityEngine;

public class FairyGuideBrushState : FairyGuideLookAtState
{
    public override void OnBegin()
    {
        base.OnBegin();

        if (m_FairyGuideContext.FairyGuide != null)
        {
            m_FairyGuideContext.FairyGuide.PlayBrushAnimation();
        }
        else
        {
            m_IsDone = true;
        }
    }
}
