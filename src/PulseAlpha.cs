using UnityEngine;

/// <summary>
/// Pulses the alpha of a child LandanoSprite or, failing that, of a child renderer's material colour.
/// </summary>
public class PulseAlpha : MonoBehaviour {
    //////////////////////////////////////////
    // Serialized Variables
    //////////////////////////////////////////

    [SerializeField] protected bool m_PlayOnAwake = false;
    [SerializeField] protected bool m_UseSharedMaterial = false;
    [SerializeField] protected float m_DisabledAlpha;
    [SerializeField] protected float m_MinAlpha = 0.0f;
    [SerializeField] protected float m_MaxAlpha = 1.0f;
    [SerializeField] protected float m_Speed = 1.0f;

    //////////////////////////////////////////
    // Variables
    //////////////////////////////////////////
    protected LandanoSprite m_Sprite = null;
    protected Renderer m_Renderer = null;

    protected float m_Timer = 0;

    protected bool m_IsEnabled = false;
    protected bool m_IsPaused = false;

    protected Color m_MaterialColor = Color.white;

    public virtual bool IsEnabled {
        get { return m_IsEnabled; }
        set {
            //Only restart it if we're turning it on.
            if (value && value != m_IsEnabled) {
                m_Timer = 0;
                UpdatePulse();
            } else {
                UpdateAlpha(DisabledAlpha);
            }
            m_IsEnabled = value;
        }
    }

    public bool UseSharedMaterial {
        get { return m_UseSharedMaterial; }
        set { m_UseSharedMaterial = value; }
    }

    public bool IsPaused {
        get { return m_IsPaused; }
        set { m_IsPaused = value; }
    }

    public float DisabledAlpha {
        get { return m_DisabledAlpha; }
        set { m_DisabledAlpha = value; }
    }

    public float MinAlpha {
        get { return m_MinAlpha; }
        set { m_MinAlpha = value; }
    }

    public float MaxAlpha {
        get { return m_MaxAlpha; }
        set { m_MaxAlpha = value; }
    }

    public float Speed {
        get { return m_Speed; }
        set { m_Speed = value; }
    }

    //////////////////////////////////////////
    // MonoBehaviour
    //////////////////////////////////////////

    void Awake() {
        // Without play on awake, Initialize must be called before enabling. Otherwise m_Sprite and
        // m_Renderer are null and UpdateAlpha changes nothing.
        if (m_PlayOnAwake) {
            Initialize();
            IsEnabled = true;
        }
    }

    void Update() {
        // Unlike Pulse, the global pause always halts this, with no opt-out.
        if( PauseManager.Instance.IsPaused ) {
            return;
        }
        
        if( m_IsEnabled && !m_IsPaused ) {
            UpdatePulse();
        }
    }

    //////////////////////////////////////////
    // Functions
    //////////////////////////////////////////

    /// <summary>
    /// Sets up variables to make the object work. If auto-play, this will be
    /// called automatically. Otherwise, you'll need to call it when starting
    /// the Pulse.
    /// </summary>
    public void Initialize() {
        // A sprite takes precedence. The renderer is only looked up when no LandanoSprite is found
        // in children.
        m_Sprite = GetComponentInChildren<LandanoSprite>();
        if (m_Sprite == null) {
            m_Renderer = GetComponentInChildren<Renderer>();
            if( m_Renderer != null ) {
                //If it doesn't have a sprite, assume that we want the Main renderer 
                m_MaterialColor = m_UseSharedMaterial ? m_Renderer.sharedMaterial.color : m_Renderer.material.color;
            }
        }
    }
    
    /// <summary>
    /// Actual physical updating of alpha from the time.
    /// </summary>
    protected virtual void UpdatePulse() {
        m_Timer += Time.deltaTime * m_Speed;

        // The 1.5 rad offset starts near the minimum. At timer 0, sin(-1.5) ≈ -0.997, so val ≈
        // 0.001, and alpha peaks near timer 3.07.
        float val = (Mathf.Sin(m_Timer - 1.5f) + 1f ) / 2f;

        UpdateAlpha(Mathf.Lerp( m_MinAlpha, m_MaxAlpha, val));
    }

    /// <summary>
    /// Sets the alpha, but also handles if it's a sprite or a 3D object.
    /// </summary>
    private void UpdateAlpha(float alpha) {
        if (m_Sprite != null) {
            m_Sprite.Alpha = alpha;
        }
        else if( m_Renderer != null ) {
            //Uses Material (which clones it, unfort.) to alter alpha for our 3d stuff.
            m_MaterialColor.a = alpha;
            // This must agree with the setting used at Initialize, since m_MaterialColor was read
            // from that material. A shared material change affects every renderer using it.
            if (m_UseSharedMaterial) {
                m_Renderer.sharedMaterial.color = m_MaterialColor;
            }
            else {
                m_Renderer.material.color = m_MaterialColor;
            }
        }
    }
}
