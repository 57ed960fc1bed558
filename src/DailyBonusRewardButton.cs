/*
 * Reward button that plays a bouncy scale on press and, on cancel, resets the bounce target to the
 * scale this button had at Awake.
 */
using UnityEngine;

public class DailyBonusRewardButton : JalrizaUIButton
{
    [Header("DailyBonus")]
    [SerializeField] private BouncyScale m_BouncyScale;

    private Vector3 m_StartLocalScale = Vector3.one;

    protected override void Awake()
    {
        base.Awake();

        m_StartLocalScale = transform.localScale;
    }
    
    public override bool OnButtonDown()
    {
        m_BouncyScale.Initialize(true);
        return base.OnButtonDown();
    }
    
    public override void OnButtonCancel()
    {
        base.OnButtonCancel();
        m_BouncyScale.transform.localScale = m_StartLocalScale;
    }
}
