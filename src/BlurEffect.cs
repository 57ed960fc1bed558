/*
 * Screen image effect that blurs the camera image with a downsample pass and several four-tap
 * passes through one material, and can animate the blur in or out over time. Blur and UnBlur pick
 * the new state and start a timer. Update then advances either the spread or the _Ratio value each
 * frame, and fires the matching completion callback when the timer fraction reaches its end.
 * OnRenderImage applies the passes with the current spread while the component is enabled, and a
 * finished unblur disables it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlurEffect : MonoBehaviour
{
    //=========================================
    // constants
    //=========================================

    //=========================================
    // enums
    //=========================================

    public enum eState
    {
        BLURRED,
        UNBLURRED,
        BLURRING,
        UNBLURRING,
    };

    //=========================================
    // delegates
    //=========================================
    public delegate void BlurComplete();
    public delegate void UnBlurComplete();

    //=========================================
    // callbacks
    //=========================================
    public BlurComplete m_BlurComplete;
    public UnBlurComplete m_UnBlurComplete;

    //=========================================
    // events
    //=========================================

    //=========================================
    // properties
    //=========================================

    //=========================================
    // public
    //=========================================
    public Material Material
    {
        get { return m_Material; }
    }

    //=========================================
    // protected
    //=========================================

    //=========================================
    // private
    //=========================================
    [SerializeField]
    private int m_Iterations = 3;
    [SerializeField]
    private float m_BlurSpread = 0.6f;
    [SerializeField]
    private bool m_DownSample = false;

    private Material m_Material;
    private Timer m_Timer = new Timer(0);
    private eState m_CurrentState = eState.UNBLURRED;
    private float m_Ratio = 0.0f;
    private float m_CurrentBlurSpread = 0.0f;

    //=========================================
    // Methods
    //=========================================
    protected void Awake()
    {
        // The material is created before the support check because CanRunOnDevice tests it and its
        // shader; if the check fails the component disables itself and m_CurrentBlurSpread stays
        // 0.
        m_Material = new Material(Shader.Find("TelraTia/Blur Effect"));

        if ( !CanRunOnDevice() )
        {
            enabled = false;
            return;
        }

        m_CurrentBlurSpread = m_BlurSpread;
    }

    protected void Update()
    {
        m_Timer.Update();

        if ( m_CurrentState == eState.UNBLURRING )
        {
            // While unblurring only _Ratio moves, as the fraction of the timer spent, and the
            // spread stays where the blur left it; completion needs that fraction to equal exactly
            // 1.
            m_Ratio = ( m_Timer.TimeSpent / m_Timer.StartTime );

            if ( m_Ratio == 1.0f )
            {
                OnUnBlurDone();
            }
        }
        else if ( m_CurrentState == eState.BLURRING )
        {
            // While blurring the spread grows linearly with the timer fraction, e.g. 0.6 times 0.5
            // gives 0.3 halfway, and _Ratio stays at 0.
            m_CurrentBlurSpread =( m_Timer.TimeSpent / m_Timer.StartTime ) * m_BlurSpread;

            if ( m_CurrentBlurSpread == m_BlurSpread )
            {
                OnBlurDone();
            }
        }

        m_Material.SetFloat( "_Ratio", m_Ratio );
    }

    public void UnBlur( float _time )
    {
        // If effects can't run or an unblur is already done or under way, the callback fires at
        // once and no transition starts.
        if ( !CanRunOnDevice() || m_CurrentState == eState.UNBLURRED || m_CurrentState == eState.UNBLURRING )
        {
            if ( m_UnBlurComplete != null )
            {
                m_UnBlurComplete();
            }

            return; 
        }
   
        if ( _time > 0 )
        {
            m_Timer.StartTime = _time;
            m_Timer.Start();
            m_Ratio = 0.0f;

            m_CurrentState = eState.UNBLURRING;

            enabled = true;
        }
        else
        {
            m_Ratio = 1.0f;
            OnUnBlurDone();
        }
    }

    public void Blur( float _time )
    {
        if ( !CanRunOnDevice() || m_CurrentState == eState.BLURRED  || m_CurrentState == eState.BLURRING )
        {
            if ( m_BlurComplete != null )
            {
                m_BlurComplete();
            }
            return; 
        }
   
        if ( _time > 0 )
        {
            m_Timer.StartTime = _time;
            m_Timer.Start();
            m_Ratio = 0.0f;
            m_CurrentBlurSpread = 0.0f;

            m_CurrentState = eState.BLURRING;

            enabled = true;
        }
        else
        {
            // An instant blur still enables the component so OnRenderImage applies the full
            // spread, and reaching BLURRED never disables it.
            m_Ratio = 0.0f;
            m_CurrentBlurSpread = m_BlurSpread;
            enabled = true;

            OnBlurDone();
        }
    }

    private void FourTapCone( RenderTexture source, RenderTexture dest, int iteration )
    {
        // The tap offset widens with each pass: with spread 0.6, passes 0, 1 and 2 use 0.5, 1.1
        // and 1.7.
        float off = 0.5f + iteration * m_CurrentBlurSpread;

        Graphics.BlitMultiTap( source, dest, m_Material, 
            new Vector2( -off, -off ),
            new Vector2( -off,  off ),
            new Vector2(  off,  off ),
            new Vector2(  off, -off )
            );
    }

    private void DownSample4x( RenderTexture source, RenderTexture dest )
    {
        float off = 1.0f;

        Graphics.BlitMultiTap( source, dest, m_Material,
            new Vector2( -off, -off ),
            new Vector2( -off,  off ),
            new Vector2(  off,  off ),
            new Vector2(  off, -off )
            );
    }

    void OnRenderImage( RenderTexture source, RenderTexture destination )
    {
        if ( m_Material != null )
        {
            // Downsampling divides both sides by 4, e.g. 1920 by 1080 becomes 480 by 270; without
            // it the first four-tap pass still runs at full size.
            int downSample = ( m_DownSample == true ) ? 4 : 1;

            int rtW = source.width / downSample;
            int rtH = source.height / downSample;

            // downsample
            RenderTexture rt = RenderTexture.GetTemporary( rtW, rtH, 0 );

            DownSample4x( source, rt );

            for ( int i = 0; i < m_Iterations; ++i )
            {
                // Each pass reads the previous temporary and writes a new one, then releases the
                // old, so at most two temporaries are held; with zero iterations only the
                // downsample result is copied out.
                RenderTexture rt2 = RenderTexture.GetTemporary( rtW, rtH, 0 );

                FourTapCone( rt, rt2, i );
                RenderTexture.ReleaseTemporary( rt );
                rt = rt2;
            }

            Graphics.Blit( rt, destination );

            RenderTexture.ReleaseTemporary( rt );
        }
    }

    private void OnUnBlurDone()
    {
        m_CurrentState = eState.UNBLURRED;
        // Disabling after an unblur stops OnRenderImage, so the image is drawn without the effect
        // until the next Blur enables it.
        enabled = false;

        if ( m_UnBlurComplete != null )
        {
            m_UnBlurComplete();
        }
    }

    private void OnBlurDone()
    {
        m_CurrentState = eState.BLURRED;

        if ( m_BlurComplete != null )
        {
            m_BlurComplete();
        }
    }

    bool CanRunOnDevice()
    {
        // All three are required: the material, platform image effect support, and support for its
        // shader.
        return m_Material != null && SystemInfo.supportsImageEffects == true && m_Material.shader.isSupported == true;
    }
}
