using UnityEngine;

/// <summary>
/// Behaviour of the mouth-chew animator state: its timer starts as the state begins and is done
/// (m_OnDone) m_Delay seconds into the chewing, when the food is bitten.
/// </summary>
public class MouthChewAnimationTimerEvent : StateMachineBehaviour
{
    [SerializeField]
    private float m_Delay = 0.3f;

    private readonly Timer m_Timer = new Timer(0f);

    public Timer Timer
    {
        get { return m_Timer; }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_Timer.Start(m_Delay);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_Timer.Update();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_Timer.Stop();
    }
}
