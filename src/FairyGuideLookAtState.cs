/*
 * Turns the fairy toward the context's look-at target on every update while the state runs. On
 * entry it plays the flight or idle animation, as the context's IsLookAtFlying chooses, and faces
 * the target at once. On leaving, it resets her local rotation. AssignContext must be given a
 * FairyGuideContext, because the other methods read the fairy and target through that cast.
 */
using UnityEngine;

/// <summary>
/// The fairy keeps facing the context's look-at target, flying or idling in place.
/// </summary>
public class FairyGuideLookAtState : State
{
    protected FairyGuideContext m_FairyGuideContext;

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);
        m_FairyGuideContext = context as FairyGuideContext;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        FairyGuide fairy = m_FairyGuideContext.FairyGuide;

        if (fairy != null)
        {
            if (m_FairyGuideContext.IsLookAtFlying)
            {
                fairy.PlayFlightAnimation();
            }
            else
            {
                fairy.PlayIdleAnimation();
            }

            FaceTarget(fairy);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (m_FairyGuideContext.FairyGuide != null)
        {
            FaceTarget(m_FairyGuideContext.FairyGuide);
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        if (m_FairyGuideContext.FairyGuide != null)
        {
            // This also drops any rotation that SetOrientationTransform gave her.
            m_FairyGuideContext.FairyGuide.transform.localRotation = Quaternion.identity;
        }
    }

    private void FaceTarget(FairyGuide fairy)
    {
        Transform target = m_FairyGuideContext.LookAtTarget;

        // With no target set, she keeps the rotation she last had.
        if (target != null)
        {
            fairy.transform.LookAt(target);
        }
    }
}
