/*
 * Runs the brush grooming step on a character. Each touch move casts a ray from the touch point
 * through the character camera and brushes any dirt channel colliders it hits. The cleaning
 * amount, scaled by the held brush's multiplier, is added to the stored per-body-part cleanliness.
 * After each move the controller re-reads cleanliness from StableDataManager. Once it reaches 1,
 * it returns the brush to the tray, starts the ember minigame, plays a jingle, cancels touches and
 * notifies observers. NewItem loads brush-specific particle systems from Resources,
 * RemoveCurrentItem destroys them, and a timer restarted on every move stops the looping brush
 * sounds once moves pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Controls the brush minigame. 
 */
public class BrushGameController : StableTouchableGameController
{
	/// <summary>
	/// When all the dirt is removed we can say that the fight is complete. This is that VO event.
	/// </summary>
    public const string BRUSH_GAME_DONE_VO_EVENT = "BRUSH_GAME_DONE_VO_EVENT";

    /// <summary>
    /// Resource path templates. {0} takes the brush item id, or COLOR_RAMP_PARTICLE_PREFIX for
    /// coloured variants, which share one reveal and one follow prefab and differ only by ramp
    /// texture.
    /// </summary>
    private const string COLOR_RAMP_PATH = "Textures/BrushColourRamps/ColRamp_{0}Particle";
    private const string REVEAL_PARTICLE_SYSTEM_PATH = "Prefabs/Scenes/Stable/BrushTrails/{0}BrushReveal";
    private const string BRUSH_FOLLOW_PARTICLE_SYSTEM_PATH = "Prefabs/Scenes/Stable/BrushTrails/{0}FollowParticleSystem";
    private const string PROPERTY_TEXTURE_RAMP = "_RampTex";
    private const string COLOR_RAMP_PARTICLE_PREFIX = "ColorRamp";
    private const string MIN_DISTANCE_TO_EQUIP_KEY = "MinBrushDistanceToEquip";
    /// <summary>
    /// Tags naming the two looping sound channels in AudioManager, so they can be queried and
    /// stopped independently.
    /// </summary>
    private const string BRUSH_SFX_TAG = "Brush_Sfx";
    private const string PARTICLE_SFX_TAG = "Particle_Sfx";
    private const string TELEMETRY_SELECTED_BRUSH = "selected_brush";

    [SerializeField]
    protected Transform m_RevealParticleAnchor = null;
    [SerializeField]
    protected Transform m_FollowParticleAnchor = null;

    protected ParticleSystem m_BrushSparkle = null;
    protected ParticleSystem m_BrushParticleReveal = null;
	
	[Header("SFX")]
	[SerializeField]
	protected AudioClip m_BrushSFX = null;
	[SerializeField]
	protected AudioClip m_ParticleSFXStart = null;
	[SerializeField]
	protected AudioClip m_ParticleSFXLoop = null;
	[SerializeField]
	protected AudioClip m_ParticleSFXEnd = null;
	[SerializeField]
	protected AudioClip m_CleanHorseJingle = null;
	/// <summary>
	/// Its real duration is set in Start. Because every touch move restarts it, StopSFX only fires
	/// after m_BrushSFXWaitTime seconds without a move.
	/// </summary>
	protected Timer m_BrushSFXTimer = new Timer(0f);
	[SerializeField]
	protected float m_BrushSFXWaitTime = .5f;

    private Dictionary<string, float> m_CleaninessValues = null;
    /// <summary>
    /// Cached copy of the stored cleanliness for m_CharacterId; it is refreshed only by
    /// SetUpCleaniness, not by UpdateValue.
    /// </summary>
    private float m_Cleaniness = 0f; // 0 to 1
    /// <summary>
    /// Set once the drag distance passes the equip threshold or when the game ends; cleared by
    /// every NewItem.
    /// </summary>
    private bool m_HasEquipedBrush = false;
    /// <summary>
    /// Accumulates m_DeltaDrag only on moves whose ray hits at least one dirt channel.
    /// </summary>
    private float m_TotalDragDistOnHorse = 0f;
    /// <summary>
    /// Keeps the end-of-game sequence in CheckToEndGame from running more than once per completion.
    /// </summary>
    private bool m_CompletedGame = false;

    private readonly Vector3 m_IPhoneSpawnScale = new Vector3(1.2f, 1.2f, 1f);
    /// <summary>
    /// Default threshold, used when the configuration has no MIN_DISTANCE_TO_EQUIP_KEY entry.
    /// </summary>
    private float m_MinBrushDistanceToEquip = 2000f;

    [Header("Hair Effects")]
    [SerializeField]
    private CharacterHairGroomingController m_GroomingController = null;

	/// <summary>
	/// Dirt channels hit on the previous move; UpdateDirtChannels uses this set to tell a
	/// continuing stroke from a new one.
	/// </summary>
	private List<CharacterChannelDirtController> m_CurrentDirtBoxes = new List<CharacterChannelDirtController>();
	
	public bool GameEnd {
		get { return m_Cleaniness >= 1; }
	}
	
	#region Monobehaviour
	protected void Start()
	{
		m_MinBrushDistanceToEquip = ConfigurationManager.Instance.GetFloatValue( MIN_DISTANCE_TO_EQUIP_KEY, m_MinBrushDistanceToEquip );
		
		m_BrushSFXTimer.StartTime = m_BrushSFXWaitTime;
		m_BrushSFXTimer.m_OnDone += StopSFX;
        m_BrushSFXTimer.IsHandlingPauseManager = true;
	}
	
	protected void Update()
	{
		m_BrushSFXTimer.Update();
	}
	#endregion

	/// <summary>
	/// Resyncs the cached cleanliness from storage for the given character and clears the
	/// completion flag, so the end sequence can fire again.
	/// </summary>
	public void ResetDebug( eCharacterId character ) {
		
		m_Cleaniness = StableDataManager.Instance.GetCleanliness( character );
		m_CompletedGame = false;

        if (m_GroomingController != null)
        {
            m_GroomingController.ResetDebug();
        }
	}
	
    /// <summary>
    /// The later steps read m_StableBaseTrayItem, so they follow the base call. Passing
    /// resetTotalDrag as false keeps the drag distance already built up toward the equip threshold.
    /// </summary>
    public void NewItem( GameObject item, StableBaseTrayItem brushTrayDataItem, bool draggedFormTray = false, bool playParticles = false, bool resetTotalDrag = true)
    {
        base.NewItem( item, brushTrayDataItem, draggedFormTray );

        RescaleItem();

		m_StableBaseTrayItem.DataStableItem.ItemSelectedPurchased();

        SetUpBrushSpecificParticles();
        SetUpCleaniness();
		m_HasEquipedBrush = false;

        if ( resetTotalDrag )
        {
			m_TotalDragDistOnHorse = 0f;
        }

        if ( playParticles )
        {
            Reveal();
        }
    }

	/// <summary>
	/// Sends the inactivity VO parameters with the active flag true and turns on the hair grooming
	/// effect at the touch point.
	/// </summary>
	public override bool OnItemTouchBegin(Vector3 touchPosition) 
	{
		bool result = base.OnItemTouchBegin(touchPosition);
		
		// Differential VO - Undersaturated states get this stuff
		NotifyObservers( VoiceoverEventHandler.BuildParameters( "INACTIVITY_IN_ACTIVITY", 
			BuildInactivityVoParameters( true, ActivityScrollableObject.eActivity.BRUSH ), null, null ) );

        if ( m_GroomingController != null )
        {
            m_GroomingController.SetEnabled( true );
            m_GroomingController.Reposition( touchPosition );
        }

		return result;
	}
	
	/// <summary>
	/// Order matters: dirt is brushed first, so drag distance and cleanliness are current before
	/// the equip check and CheckToEndGame. With the default 2000 threshold and a m_DeltaDrag of 50
	/// per move over dirt, the 40th such move equips the brush.
	/// </summary>
	public override void OnItemTouchMoved(Vector3 touchPosition)
	{
		base.OnItemTouchMoved(touchPosition);

        UpdateDirtChannels( touchPosition );

		if (m_BrushSFXTimer != null)
		{
			m_BrushSFXTimer.Restart();
		}

        if ( m_TotalDragDistOnHorse >= m_MinBrushDistanceToEquip && m_HasEquipedBrush == false )
        {
            m_HasEquipedBrush = true;
            Telemetry.Grooming_Steps( TELEMETRY_SELECTED_BRUSH, m_StableBaseTrayItem.ItemId, ( !SaveManager.Instance.BrushFtuxComplete ).ToString() );
            StableDataManager.Instance.SelectItem( m_StableBaseTrayItem.ItemId, ActivityScrollableObject.eActivity.BRUSH, m_StableBaseTrayItem.Character );

            // A character that is already fully clean when the brush is first equipped gets the
            // completion notification here.
            if ( m_Cleaniness >= 1f )
            {
                NotifyObservers( eStableFtuxStateId.ACTIVITY_COMPLETE );
            }
        }

		CheckToEndGame();

        if (m_GroomingController != null)
        {
            m_GroomingController.Reposition(touchPosition);
        }
	}

	/// <summary>
	/// Silences particles, sounds and the idle timer before handing off to the base. The inactivity
	/// VO is sent only while the stored cleanliness is still below 1.
	/// </summary>
	public override void OnItemTouchEnded(Vector3 touchPosition, bool draggedFromTray = false)
	{
		StopParticles();
		StopSFX();
		
		if ( m_BrushSFXTimer != null )
		{
			m_BrushSFXTimer.Stop();
		}
		
		m_Collider.enabled = true;
		base.OnItemTouchEnded(touchPosition, false);
		NotifyObservers( "User_Inactive" );

        if (m_StableBaseTrayItem != null && StableDataManager.Instance.GetCleanliness(m_StableBaseTrayItem.Character) < 1f)
        {
            NotifyObservers(VoiceoverEventHandler.BuildParameters("INACTIVITY_IN_ACTIVITY", BuildInactivityVoParameters(false, ActivityScrollableObject.eActivity.BRUSH), null, null));
        }

        if (m_GroomingController != null)
        {
            m_GroomingController.SetEnabled(false);
        }
	}

	/// <summary>
	/// The instantiated particle systems are destroyed and their fields nulled, so the
	/// StopParticles call that follows skips them.
	/// </summary>
	public override void RemoveCurrentItem()
	{
		StopSFX();

        if( m_BrushParticleReveal != null )
        {
            Destroy( m_BrushParticleReveal.gameObject );
            m_BrushParticleReveal = null;
        }

        if ( m_BrushSparkle != null )
        {
            Destroy( m_BrushSparkle.gameObject );
            m_BrushSparkle = null;
        }

        StopParticles();

		base.RemoveCurrentItem();
	}

	/// <summary>
	/// The cast assumes the held tray item is a BrushTrayDataItem.
	/// </summary>
	public override void ReturnToTray()
	{
        if ( m_StableBaseTrayItem != null )
        {
            (m_StableBaseTrayItem as BrushTrayDataItem).DataStableItem.UnSelectItem();
        }

		base.ReturnToTray();
	}

	/// <summary>
	/// Cleanliness is read after the base call, which the character id lookup depends on.
	/// </summary>
	public override void Initialize(eCharacterId character)
	{
		base.Initialize(character);

		SetUpCleaniness();
	}

    /// <summary>
    /// Equivalent to: skip the base notification only when the character is fully clean and the
    /// brush has been equipped.
    /// </summary>
    protected override void NotifyIfStillInGame()
    {
        if ( m_Cleaniness < 1 || ( m_HasEquipedBrush == false && m_Cleaniness >= 1 ) )
        {
            base.NotifyIfStillInGame();
        }
    }

    /// <summary>
    /// Writes to stored cleanliness only; m_Cleaniness catches up on the next SetUpCleaniness call.
    /// </summary>
    private void UpdateValue( eBodyPartId bodyPart, float value )
	{
		StableDataManager.Instance.IncreaseCleanliness( m_StableBaseTrayItem.Character, bodyPart, value );
	}

    /// <summary>
    /// The flag is set only when the cached value was already full and storage agrees. If
    /// cleanliness crosses 1 during a move, for example cached 0.98 and stored 1.0, the flag stays
    /// false and the cache becomes 1.0. That lets CheckToEndGame run its sequence exactly then.
    /// </summary>
    private void SetUpCleaniness()
    {
        if( m_Cleaniness >= 1 && m_Cleaniness == StableDataManager.Instance.GetCleanliness( m_CharacterId ) )
        {
            m_CompletedGame = true;
        }
        
        m_Cleaniness = StableDataManager.Instance.GetCleanliness( m_CharacterId );
    }

	private void CheckToEndGame()
	{
        /* Have to handle the case where the app is closed reopened to before the brush has been put into the bucket
         * which sets the m_CompletedGame variable to true */
        SetUpCleaniness();

		// The end sequence cancels all touches and notifies observers; it runs only while
		// m_CompletedGame is false and sets it at the end.
		if( GameEnd && !m_CompletedGame )
		{
            if (m_GroomingController != null)
            {
                m_GroomingController.ForceFinish();
            }
    
            Telemetry.Grooming_Completed();
			m_HasEquipedBrush = true;
			
			StableDataManager.Instance.SelectItem( m_StableBaseTrayItem.ItemId, ActivityScrollableObject.eActivity.BRUSH, m_StableBaseTrayItem.Character );
            ReturnToTray();

            StartEmberMiniGame();

			AudioManager.Instance.PlayJingle( m_CleanHorseJingle );
			m_CompletedGame = true;

			// Cancel all touches
			m_TouchableComponent.getTouchHandler().CancelAllTouches();

			// Send VO event
			if ( !SaveManager.Instance.HasBrushSparklesVOPlayed && SaveManager.Instance.BrushFtuxComplete == true )
			{
				SaveManager.Instance.HasBrushSparklesVOPlayed = true;
				NotifyObservers( VoiceoverEventHandler.BuildParameters( BRUSH_GAME_DONE_VO_EVENT, "BRUSH_SPARKLES", null, null ) );
			}
            NotifyObservers(eStableFtuxStateId.ACTIVITY_COMPLETE);
		}
	}

	private void StartEmberMiniGame()
	{
		if ( m_EmberMiniGameController != null )
		{
			m_EmberMiniGameController.StartMiniGame();
		}
	}

    /// <summary>
    /// For each hit, a channel that was in the previous set continues its stroke: its UpdateBrush
    /// amount is scaled and credited, and it is removed from the old set. Any other hit begins a
    /// new stroke. Channels left in the old set were not hit, so they end. Example: previous {A,B}
    /// and hits {B,C}: B updates, C begins, A ends, and the set becomes {B,C}.
    /// </summary>
    private void UpdateDirtChannels(Vector3 touchPosition)
	{
        // The touch is converted to viewport space with the main camera, then re-cast through
        // m_CharacterCamera, so the ray matches the character's view.
        Vector3 _worldPoint = CameraManager.Instance.MainCamera.ScreenToViewportPoint(touchPosition);
		Ray _ray = m_CharacterCamera.ViewportPointToRay( _worldPoint );
        List<RaycastHit> _hits = new List<RaycastHit>( Physics.RaycastAll( _ray, float.PositiveInfinity ) );
        List<CharacterChannelDirtController> _newChannels = new List<CharacterChannelDirtController>();

		float cleanValue = 0f;
		CharacterChannelDirtController _hit = null;
		
		foreach ( RaycastHit _raycastHit in _hits )
		{
			_hit = _raycastHit.transform.GetComponent<CharacterChannelDirtController>();
			
			if ( _hit != null )
			{
				if ( m_CurrentDirtBoxes.Contains( _hit ) )
				{
					cleanValue = _hit.UpdateBrush( _worldPoint ) * ( m_StableBaseTrayItem as BrushTrayDataItem ).CleaningMultiplierValue;
					UpdateValue( _hit.m_BodyPart, cleanValue );
                    m_CurrentDirtBoxes.Remove(_hit);
				}
				else
				{
					_hit.BeginBrush( _worldPoint );
				}
				
				_newChannels.Add( _hit );
			}
		}
		
		if ( _newChannels.Count > 0 )
		{
			if ( m_BrushSparkle != null && !m_BrushSparkle.isPlaying )
			{
				m_BrushSparkle.Play();
			}
			
			PlayBrushSFX();
			// Drag distance counts toward equipping only while the brush is over dirt.
			m_TotalDragDistOnHorse += m_DeltaDrag;
		}
		else
		{
			StopParticles();
			StopSFX();
		}
		
		for ( int index = 0; index < m_CurrentDirtBoxes.Count; ++index )
		{
			m_CurrentDirtBoxes[ index ].EndBrush();
		}
		
		m_CurrentDirtBoxes.Clear();
		
		if ( _newChannels.Count > 0 )
		{
			m_CurrentDirtBoxes.AddRange( _newChannels );
		}
	}

	private void StopParticles()
	{
		if ( m_BrushSparkle != null && m_BrushSparkle.isPlaying )
		{
			m_BrushSparkle.Stop();
		}

        if (m_BrushParticleReveal != null && m_BrushParticleReveal.isPlaying)
        {
            m_BrushParticleReveal.Stop();
        }

		if ( m_RevealSmokeCloud.isPlaying )
		{
			m_RevealSmokeCloud.Stop();
		}
	}

    /// <summary>
    /// There are three cases. Coloured variants load a ramp texture per id and share the prefix
    /// prefabs. The default brush loads only the follow prefab with an empty id. Any other brush
    /// loads prefabs named by its id. The ramp texture is loaded only in the first case.
    /// </summary>
    private void SetUpBrushSpecificParticles()
    {
        Texture brushRampTexture = null;
        string propertyTextureRampName = string.Empty;
        ParticleSystem refParticleSystem;

        if( eBrushId.COLOURED_VARIANTS.Contains( ( eBrushId )m_StableBaseTrayItem.ItemId ) )
        {
            brushRampTexture = Resources.Load<Texture>( string.Format( COLOR_RAMP_PATH, m_StableBaseTrayItem.ItemId ) );
            refParticleSystem = Resources.Load<ParticleSystem>( string.Format( REVEAL_PARTICLE_SYSTEM_PATH, COLOR_RAMP_PARTICLE_PREFIX ) );

            if( refParticleSystem != null )
            {
                m_BrushParticleReveal = Instantiate<ParticleSystem>( refParticleSystem, m_RevealParticleAnchor );
            }

            refParticleSystem = Resources.Load<ParticleSystem>( string.Format( BRUSH_FOLLOW_PARTICLE_SYSTEM_PATH, COLOR_RAMP_PARTICLE_PREFIX ) );

            if( refParticleSystem != null )
            {
                m_BrushSparkle = Instantiate<ParticleSystem>( refParticleSystem, m_FollowParticleAnchor );
            }

            propertyTextureRampName = PROPERTY_TEXTURE_RAMP;
        }
        else if ( m_StableBaseTrayItem.ItemId == ( string )eBrushId.DEFAULT )
        {
            //default brush behaves differently
            refParticleSystem = Resources.Load<ParticleSystem>( string.Format( BRUSH_FOLLOW_PARTICLE_SYSTEM_PATH, string.Empty ) );
            m_BrushSparkle = Instantiate<ParticleSystem>( refParticleSystem, m_FollowParticleAnchor );
        }
        else
        {
            refParticleSystem = Resources.Load<ParticleSystem>( string.Format( REVEAL_PARTICLE_SYSTEM_PATH, m_StableBaseTrayItem.ItemId ) );

            if( refParticleSystem != null )
            {
                m_BrushParticleReveal = Instantiate<ParticleSystem>( refParticleSystem, m_RevealParticleAnchor );
            }

            refParticleSystem = Resources.Load<ParticleSystem>( string.Format( BRUSH_FOLLOW_PARTICLE_SYSTEM_PATH, m_StableBaseTrayItem.ItemId ) );

            if( refParticleSystem != null )
            {
                m_BrushSparkle = Instantiate<ParticleSystem>( refParticleSystem, m_RevealParticleAnchor );
            }
        }

        if ( brushRampTexture != null 
            && m_BrushParticleReveal != null 
            && m_BrushSparkle != null )
        {
            ParticleSystemRenderer revealParticleRender = m_BrushParticleReveal.GetComponentInChildren<ParticleSystemRenderer>();
            ParticleSystemRenderer brushSparkleRender = m_BrushSparkle.GetComponentInChildren<ParticleSystemRenderer>();

            if( revealParticleRender != null && revealParticleRender.material.HasProperty( propertyTextureRampName ) )
            {
                // The copied material is shared by both renderers, so the ramp texture changes
                // only these instances and not the prefab's shared material.
                Material matInstance = Instantiate( revealParticleRender.sharedMaterial );
                matInstance.SetTexture( propertyTextureRampName, brushRampTexture );
                revealParticleRender.material = matInstance;
                brushSparkleRender.material = matInstance;
            }
        }
    }

	/// <summary>
	/// Plays the smoke cloud, the reveal particles if loaded, and the item-in sound; NewItem calls
	/// this only when playParticles is true.
	/// </summary>
	private void Reveal()
	{
        m_RevealSmokeCloud.Play();

        if ( m_BrushParticleReveal != null )
        {
            m_BrushParticleReveal.Play();
        }

        AudioManager.Instance.PlaySFX( m_ItemInSFX );
	}

	private void RescaleItem()
	{
        float _deviceSize = HardwareManager.Instance.GetDeviceScreenSize();
		// Only screens below the iPhone size get the larger scale; otherwise the existing local
		// scale is left as it is.
		if ( _deviceSize < GameConstants.IPHONE_SCREEN_SIZE )
		{
			transform.localScale = m_IPhoneSpawnScale;
		}
	}
	
	private void StopSFX()
	{
		if ( AudioManager.IsInstanceNull == false && AudioManager.Instance.IsLoopingSFXPlaying( BRUSH_SFX_TAG ) )
		{
			// Stop the SFX but don't fade it out
			AudioManager.Instance.StopLoopingSFX( BRUSH_SFX_TAG, false );
		}
		
		if ( AudioManager.IsInstanceNull == false && AudioManager.Instance.IsLoopingSFXPlaying( PARTICLE_SFX_TAG ) )
		{
			// Stop the SFX but don't fade it out
			AudioManager.Instance.StopLoopingSFX( PARTICLE_SFX_TAG, false );
		}
	}
	
	/// <summary>
	/// Each loop starts only if it is not already playing, so calling this on every move does not
	/// restart the sounds. The particle channel uses separate start, loop and end clips.
	/// </summary>
	private void PlayBrushSFX()
	{
		if ( AudioManager.Instance.IsLoopingSFXPlaying( BRUSH_SFX_TAG ) == false )
		{
			AudioManager.Instance.PlayLoopingSFX(BRUSH_SFX_TAG, m_BrushSFX, 1f, true);
		}

		if ( AudioManager.Instance.IsLoopingSFXPlaying( PARTICLE_SFX_TAG ) == false )
		{
			AudioManager.Instance.PlayLoopingSFX(PARTICLE_SFX_TAG, m_ParticleSFXStart, m_ParticleSFXLoop, m_ParticleSFXEnd, 1f, false);
		}
	}
}
