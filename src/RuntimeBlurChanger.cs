using UnityEngine;

/// <summary>
/// Blurs what its camera shows, moving the blur amount of its material in or out over a time;
/// m_BlurComplete is called once a blur is reached.
/// </summary>
public class RuntimeBlurChanger : MonoBehaviour
{
    public delegate void BlurComplete();

    private const string BLUR_PROPERTY = "_BlurAmount";

    public BlurComplete m_BlurComplete;

    [SerializeField] private Material m_BlurMaterial;
    [SerializeField] private float m_MaxBlur = 1f;

    private readonly Timer m_Timer = new Timer(0f);
    private float m_StartBlur;
    private float m_TargetBlur;
    private float m_CurrentBlur;

    public void Blur(float time)
    {
        enabled = true;
        ChangeBlur(m_MaxBlur, time);
    }

    /// <summary>
    /// Takes the blur out over the time; the component turns itself off once it is clear.
    /// </summary>
    public void UnBlur(float time)
    {
        ChangeBlur(0f, time);
    }

    private void Update()
    {
        m_Timer.Update();
    }

    private void ChangeBlur(float target, float time)
    {
        m_StartBlur = m_CurrentBlur;
        m_TargetBlur = target;
        m_Timer.m_OnUpdate = OnBlurUpdate;
        m_Timer.m_OnDone = OnBlurDone;

        if (time > 0f && isActiveAndEnabled)
        {
            m_Timer.Start(time);
        }
        else
        {
            m_Timer.Stop();
            OnBlurDone();
        }
    }

    private void OnBlurUpdate()
    {
        SetBlur(Mathf.Lerp(m_StartBlur, m_TargetBlur, m_Timer.Ratio));
    }

    private void OnBlurDone()
    {
        SetBlur(m_TargetBlur);

        if (m_TargetBlur > 0f)
        {
            if (m_BlurComplete != null)
            {
                m_BlurComplete();
            }
        }
        else
        {
            enabled = false;
        }
    }

    private void SetBlur(float blur)
    {
        m_CurrentBlur = blur;

        if (m_BlurMaterial != null)
        {
            m_BlurMaterial.SetFloat(BLUR_PROPERTY, blur);
        }
    }
}
