/*
 * Runs the feeding activity: the player drags a food item, the character's mouth opens while it
 * still has appetite, and dropping the item near the character's head feeds it. Appetite is read
 * from StableDataManager on Initialize and on every new item, and IsCharacterFull (appetite of 1
 * or more) decides whether a drop is refused and sent back to the tray. A new item that was not
 * dragged from the tray plays a reveal chained through iTween oncomplete callbacks: scale up,
 * ScaleCurrentItemDown, ScaleDownGodRays, then DisableGodRays. Mouth states and feeding events are
 * broadcast through NotifyObservers.
 */
using System.Collections;
using UnityEngine;
using JalriZa.Extensions;

/// <summary>
/// Food game controller.
/// </summary>
public class FoodGameController : StableTouchableGameController
{
    public const string APPETITE_NOT_RESTORED_VO = "APPETITE_NOT_RESTORED_VO";
    public const string MOUTH_OPEN = "OpenMouth";
    public const string MOUTH_CLOSE = "CloseMouth";
    public const string MOUTH_CHEW = "MouthChew";
    public const string MOUTH_NO = "No";

    [Header("Body Part")]
    [SerializeField]
    protected string m_BodyPart; //The body part the food item will be placed on.

    [SerializeField]
    protected Transform m_CharacterAnchor;

    /// <summary>
    /// Found once by name under m_CharacterAnchor and cached for all later items.
    /// </summary>
    protected Transform m_Head; //The character's head.

    [Header("Reveal Sequence")]
    [SerializeField] 
    protected ParticleSystem m_SparkleParticleSystem;

    [SerializeField]
    protected float m_MinimumDistance = 500;

    protected float m_ScaleDurationCurrentItem = 0.4f;

    protected Vector3 m_ScaleAmount = new Vector3(1.2f, 1.2f, 1f);

    /// <summary>
    /// Used as a z offset: sparkles sit at item z - 1, god rays at item z + 1 and the smoke cloud
    /// at item z - 2.
    /// </summary>
    protected Vector3 m_ParticleOffScaleAmount = new Vector3(0f, 0f, -1f);

    private const string TELEMETRY_SELECTED_FOOD = "selected_food";

    [Header("GodRays")]
    [SerializeField]
    private GameObject m_GodRayAnchor;

    [SerializeField]
    private float m_TurnSpeed;

    [Header("SFX")]
    [SerializeField]
    private AudioClip m_CrunchyFoodSFX;

    [SerializeField]
    private AudioClip m_SoftFoodSFX;

    [SerializeField]
    private AudioClip m_ChracterFullEnergyJingle;

    private Vector3 m_TempRotation = Vector3.zero;
    private float m_GodRayScaleUpTime = 0.4f;
    private float m_GodRayScaleDownTime = 0.8f;

    /// <summary>
    /// Mirrors the stored appetite; 1.0 or more means full.
    /// </summary>
    private float m_Appetite = 0f;

    private bool m_JustFedCharacter;
    public bool JustFedCharacter { get { return m_JustFedCharacter; } }

    public bool IsCharacterFull { get { return m_Appetite >= 1.0f; } }

    private readonly Vector3 m_IPhoneSpawnScale = new Vector3(1.2f, 1.2f, 1f);

    protected void Update()
    {
        // Spins the god rays about z while they are active and the game is not paused; with
        // m_TurnSpeed 90 they turn 90 degrees per second.
        if (m_GodRayAnchor != null && m_GodRayAnchor.gameObject.activeInHierarchy && !PauseManager.Instance.IsPaused)
        {
            m_TempRotation = m_GodRayAnchor.transform.localEulerAngles;
            m_TempRotation.z += Time.deltaTime * m_TurnSpeed;
            m_GodRayAnchor.transform.localEulerAngles = m_TempRotation;
        }
    }

    #region INPUT AND INTERACTIVE BEHAVIOUR

    /// <summary>
    /// Initialize the specified item.
    /// </summary>
    /// <param name="item">Item.</param>
    public override void NewItem(GameObject item, StableBaseTrayItem foodTrayDataItem, bool draggedFormTray = false)
    {
        // Base handling runs before anything here touches the current item or the tray item.
        base.NewItem(item, foodTrayDataItem, draggedFormTray);

        ResizeNewItem();

        (m_StableBaseTrayItem as FoodTrayDataItem).OnItemInScene();

        // Re-read for every new item so that drops are judged against the stored value.
        SetAppetite();

        m_JustFedCharacter = false;

        //Find the character's head
        if (m_CharacterAnchor != null && m_Head == null)
        {
            TransformExtensions.FindTransformContainingName(m_BodyPart, m_CharacterAnchor, ref m_Head, true, false);
        }

        // Items dragged straight from the tray skip the reveal animation.
        if (!draggedFormTray)
        {
            NewItemRevealSequence();
        }
    }

    /// <summary>
    /// Removes the current item.
    /// </summary>
    public override void RemoveCurrentItem()
    {
        // Observers get the mouth-close event first, even when no item is present.
        NotifyObservers(MOUTH_CLOSE);

        if (m_CurrentItem != null && m_StableBaseTrayItem != null)
        {
            (m_StableBaseTrayItem as FoodTrayDataItem).RefreshItem();
        }

        if (m_SparkleParticleSystem != null)
        {
            m_SparkleParticleSystem.Stop();
        }

        if (m_RevealSmokeCloud != null)
        {
            m_RevealSmokeCloud.Stop();
        }

        // Effects and tweens are stopped before base removal so that the reveal chain does not
        // continue on a removed item.
        DisableGodRays();

        if (m_CurrentItem != null)
        {
            iTween.Stop(m_CurrentItem);
        }

        base.RemoveCurrentItem();
    }

    /// <summary>
    /// Function that runs when the user presses down on the screen.
    /// </summary>
    public override bool OnItemTouchBegin(Vector3 touchPosition)
    {
        // Every touch, hit or miss, opens the mouth while appetite remains and hides the god rays.
        bool didTouchItem = base.OnItemTouchBegin(touchPosition);

        SetMouthState(touchPosition);

        DisableGodRays();

        return didTouchItem;
    }

    /// <summary>
    /// Function that runs as the user drags item around on the screen.
    /// </summary>
    public override void OnItemTouchMoved(Vector3 touchPosition)
    {
        base.OnItemTouchMoved(touchPosition);

        SetMouthState(touchPosition);
    }

    /// <summary>
    /// Has three outcomes. A full character refuses the item, which goes back to the tray without
    /// base handling. A drop near the head feeds the character. Any other drop closes the mouth.
    /// The last two continue into base handling, except when no tray item is left after feeding.
    /// </summary>
    public override void OnItemTouchEnded(Vector3 touchPosition, bool draggedFromTray = false)
    {
        NotifyObservers("User_Inactive");

        if (IsCharacterFull)
        {
            CharacterFull(touchPosition);

            // Show the character full VO while the food tutorial is not complete.
            if (!SaveManager.Instance.FoodFtuxComplete)
            {
                object[] inputParams = BuildInactivityVoParameters(true, ActivityScrollableObject.eActivity.FOOD);
                NotifyObservers(VoiceoverEventHandler.BuildParameters("INACTIVITY_IN_ACTIVITY", inputParams, null, null));
            }
            return;
        }
        else if (FoodOnHead(touchPosition))
        {
            FeedCharacter();

            // Show the character eating VO while the food tutorial is not complete.
            if (!SaveManager.Instance.FoodFtuxComplete)
            {
                object[] inputParams = BuildInactivityVoParameters(true, ActivityScrollableObject.eActivity.FOOD);
                NotifyObservers(VoiceoverEventHandler.BuildParameters("INACTIVITY_IN_ACTIVITY", inputParams, null, null));

                // A second request follows with the flag false, so both go out in this order on
                // each feed during the tutorial.
                inputParams = BuildInactivityVoParameters(false, ActivityScrollableObject.eActivity.FOOD);
                NotifyObservers(VoiceoverEventHandler.BuildParameters("INACTIVITY_IN_ACTIVITY", inputParams, null, null));
            }

            // FeedCharacter removes the current item, so base handling is skipped when no tray
            // item remains afterwards.
            if (m_StableBaseTrayItem == null)
                return;
        }
        else
        {
            NotifyObservers(MOUTH_CLOSE);
        }

        base.OnItemTouchEnded(touchPosition, draggedFromTray);
    }

    public override void ReturnToTray()
    {
        // The tray item refreshes before the base sends the item back.
        m_StableBaseTrayItem.RefreshItem();
        base.ReturnToTray();
    }

    #endregion

    #region INITIALIZE

    /// <summary>
    /// Initialize the specified character.
    /// </summary>
    /// <param name="character">Character ID.</param>
    public override void Initialize(eCharacterId character)
    {
        base.Initialize(character);
        // Loaded at setup as well, so IsCharacterFull is correct before the first item arrives.
        SetAppetite();
    }

    #endregion

    #region HELPERS

    /// <summary>
    /// Gets the current appetite value for this character.
    /// </summary>
    private void SetAppetite()
    {
        m_Appetite = StableDataManager.Instance.GetAppetite(m_CharacterId);
 
    }

    /// <summary>
    /// Sets the state of the mouth.
    /// </summary>
    /// <param name="touchPosition">Touch position.</param>
    private void SetMouthState(Vector3 touchPosition)
    {
        if (m_Appetite < 1.0f) //Some amount of food must be present
        {
            // The mouth-open event is followed by this controller's transform as a second
            // notification.
            NotifyObservers(MOUTH_OPEN);
            NotifyObservers(transform);
        }
    }

    /// <summary>
    /// Checks to if the food item is on the character's head.
    /// </summary>
    /// <returns><c>true</c>, if food item is on character's head, <c>false</c> otherwise.</returns>
    /// <param name="touchPosition">Touch position.</param>
    private bool FoodOnHead(Vector3 touchPosition)
    {
        if (m_Head != null)
        {
            // The head is projected through the character camera into viewport coordinates and
            // back out through the main camera, which puts it in the same space as the touch
            // point. Only x and y are compared, so depth is ignored, and a distance exactly equal
            // to m_MinimumDistance still counts as on the head.
            Vector3 viewportPoint = m_CharacterCamera.WorldToViewportPoint(m_Head.position);  
            viewportPoint = CameraManager.Instance.MainCamera.ViewportToWorldPoint(viewportPoint);

            Vector3 wpos = CameraManager.Instance.MainCamera.ScreenToWorldPoint(touchPosition);
            float dist = Vector2.Distance(viewportPoint, wpos);

            if(dist <= m_MinimumDistance) 
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// New Item Revewal Sequence.
    /// </summary>
    private void NewItemRevealSequence()
    {
        if (m_CurrentItem != null)
        {
            if (m_SparkleParticleSystem != null)
            {
                // Place the sparkle particles
                m_SparkleParticleSystem.transform.position = m_CurrentItem.transform.position + m_ParticleOffScaleAmount;
                m_SparkleParticleSystem.Play();
            }

            // The item scales to 1.2 x 1.2 linearly over 0.4 s. The follow-up steps are named by
            // string on this GameObject, so renaming ScaleCurrentItemDown, ScaleDownGodRays or
            // DisableGodRays stops the chain.
            Hashtable scaleUpTween = new Hashtable();
            scaleUpTween.Add("scale", m_ScaleAmount);
            scaleUpTween.Add("time", m_ScaleDurationCurrentItem);
            scaleUpTween.Add("easetype", iTween.EaseType.linear);
            scaleUpTween.Add("oncomplete", "ScaleCurrentItemDown");
            scaleUpTween.Add("oncompletetarget", this.gameObject);
            iTween.ScaleTo(m_CurrentItem, scaleUpTween);

            if (m_GodRayAnchor != null)
            {
                // God rays start at zero scale at item z + 1 and grow to full size over 0.4 s.
                m_GodRayAnchor.transform.localScale = Vector3.zero;
                m_GodRayAnchor.transform.position = m_CurrentItem.transform.position - m_ParticleOffScaleAmount;
                m_GodRayAnchor.gameObject.SetActive(true);

                scaleUpTween.Clear();
                scaleUpTween.Add("scale", Vector3.one);
                scaleUpTween.Add("time", m_GodRayScaleUpTime);
                scaleUpTween.Add("easetype", iTween.EaseType.easeInOutQuad);
                iTween.ScaleTo(m_GodRayAnchor, scaleUpTween);
            }

            if (m_RevealSmokeCloud != null)
            {
                m_RevealSmokeCloud.transform.position = m_CurrentItem.transform.position + m_ParticleOffScaleAmount * 2f;
                m_RevealSmokeCloud.Play();
                // The item-in sound plays only when a smoke cloud is assigned.
                AudioManager.Instance.PlaySFX(m_ItemInSFX);
            }
        }
    }

    /// <summary>
    /// Scales the current item down.
    /// </summary>
    private void ScaleCurrentItemDown()
    {
        if (m_CurrentItem != null)
        {
            Hashtable scaleDownTween = new Hashtable();
            scaleDownTween.Add("scale", Vector3.one);
            scaleDownTween.Add("time", m_ScaleDurationCurrentItem);
            scaleDownTween.Add("easetype", iTween.EaseType.linear);
            scaleDownTween.Add("oncomplete", "ScaleDownGodRays");
            scaleDownTween.Add("oncompletetarget", this.gameObject);
            iTween.ScaleTo(m_CurrentItem, scaleDownTween);
        }
    }

    /// <summary>
    /// Scales the god rays down.
    /// </summary>
    private void ScaleDownGodRays()
    {
        // Shrinks the rays to zero over 0.8 s, then hides them through DisableGodRays.
        if (m_GodRayAnchor != null)
        {
            Hashtable scaleDownTween = new Hashtable();
            scaleDownTween.Add("scale", Vector3.zero);
            scaleDownTween.Add("time", m_GodRayScaleDownTime);
            scaleDownTween.Add("oncomplete", "DisableGodRays");
            scaleDownTween.Add("oncompletetarget", this.gameObject);
            scaleDownTween.Add("easetype", iTween.EaseType.easeInOutQuad);
            iTween.ScaleTo(m_GodRayAnchor, scaleDownTween);
        }
    }

    /// <summary>
    /// Also called directly on touch and on removal; stopping the tween first keeps a running
    /// scale-up from growing the rays again after they are hidden.
    /// </summary>
    private void DisableGodRays()
    {
        if (m_GodRayAnchor != null)
        {
            iTween.Stop(m_GodRayAnchor);
            m_GodRayAnchor.transform.localScale = Vector3.zero;
            m_GodRayAnchor.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the character is full.
    /// If the food item is on the character's head, the character refuses it.
    /// The item is then returned to the tray.
    /// </summary>
    private void CharacterFull(Vector3 touchPosition)
    {
        // The character says no only when the drop is near its head, but the item goes back to the
        // tray in every case.
        if (FoodOnHead(touchPosition))
        {
            NotifyObservers(MOUTH_NO);
        }

        ReturnToTray();
    }

    /// <summary>
    /// Feeds the character.
    /// </summary>
    private void FeedCharacter()
    {
        // Feeding is ignored once appetite is at 1 or when there is no tray item.
        if (m_Appetite < 1.0f &&  
            m_StableBaseTrayItem != null)
        {
            Telemetry.Feeding_Steps(TELEMETRY_SELECTED_FOOD, m_StableBaseTrayItem.ItemId, (!SaveManager.Instance.FoodFtuxComplete).ToString());
            // Appetite grows both in memory and in stored data by the item's replenish value; at
            // 0.8 with a value of 0.3 it reaches 1.1, and IsCharacterFull turns true below.
            m_Appetite += (m_StableBaseTrayItem as FoodTrayDataItem).ReplenishValue;
            StableDataManager.Instance.IncreaseAppetite(m_StableBaseTrayItem.Character, (m_StableBaseTrayItem as FoodTrayDataItem).ReplenishValue);

            StableDataManager.Instance.UseFoodItem(m_StableBaseTrayItem.ItemId, 1);

            m_HappinessMeter.SetMeter(true);

            m_JustFedCharacter = true;

            // The chew event and sound use ItemId before RemoveCurrentItem, which then sends the
            // mouth-close event.
            NotifyObservers(new string[] { MOUTH_CHEW, m_StableBaseTrayItem.ItemId });
            PlayFoodSFX(m_StableBaseTrayItem.ItemId);
            RemoveCurrentItem();

            // Fires only on the feed that crosses 1, because later feeds are blocked by the
            // appetite check above.
            if (IsCharacterFull)
            {
                AudioManager.Instance.PlayJingle(m_ChracterFullEnergyJingle);
                m_EmberMiniGameController.StartMiniGame();
                Telemetry.Feeding_Completed();
            }

			// Sent after every successful feed, not only the one that fills the character.
			NotifyObservers (eStableFtuxStateId.ACTIVITY_COMPLETE);
        }
    }

    private void ResizeNewItem()
    {
        // Screens smaller than the iPhone constant scale this controller's own transform to 1.2 x
        // 1.2; larger screens leave it unchanged.
        float deviceScreenSize = HardwareManager.Instance.GetDeviceScreenSize();
        if (deviceScreenSize < GameConstants.IPHONE_SCREEN_SIZE)
        {
            transform.localScale = m_IPhoneSpawnScale;
        }
    }

    private void PlayFoodSFX(string foodId)
    {
        // Ids in the soft-food set get the soft sound; all others get the crunchy sound.
        if(eFoodId.SOFTFOOD.Contains((eFoodId)foodId))
        {
            AudioManager.Instance.PlaySFX(m_SoftFoodSFX);
        }
        else
        {
            AudioManager.Instance.PlaySFX(m_CrunchyFoodSFX);
        }
    }

    #endregion  
}
