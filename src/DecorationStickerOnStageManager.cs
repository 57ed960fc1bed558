using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager that handles interacting stickers and their depth categories
/// </summary>
public class DecorationStickerOnStageManager : StickerOnStageManager {

    /// <summary>
    /// Type of Sticker
    /// Important because it determines the depth
    /// </summary>
    public enum eStickerType {

        /// <summary>
        /// The enum value is used as an index into m_StickerDefaultDepth, so the order BACK,
        /// MIDDLE, FRONT must match the order of the depth anchors in that list.
        /// </summary>
        BACK,

        MIDDLE,

        FRONT
    }

    /// <summary>
    /// Formatted with the character id, so each character keeps a separate saved sticker layout.
    /// </summary>
    public const string STICKER_SAVE_KEY = "{0}_StableStickers";

    /// <summary>
    /// Width of the decoration scene on ipad
    /// </summary>
    private const float BOX_WIDTH_IPAD = 770.2f;

    /// <summary>
    /// Width of the decoration scene on hone
    /// </summary>
    private const float BOX_WIDTH_IPHONE = 1128.7f;

    /// <summary>
    /// Gets or sets the m_ back middle sticker parent.
    /// </summary>
    /// <value>The m_ back middle sticker parent.</value>
    public Transform m_BackMiddleStickerParent;

    /// <summary>
    /// One anchor per sticker type, indexed by (int)eStickerType; fewer than three entries makes
    /// ReorderStickerDepth throw for the missing type.
    /// </summary>
    public List<Transform> m_StickerDefaultDepth = new List<Transform>();

    #region Avoiding UI

    [Header("Avoiding UI")]
    [SerializeField]
    protected BoxCollider2D m_DecorationSceneBounds;

    [SerializeField]
    protected Transform m_RightLimit;

    [SerializeField]
    protected Transform m_LeftLimit;

    #endregion

    #region Reveal Particles

    [Header("Reveal Particles")]
    [SerializeField]
    protected ParticleSystem m_RevealParticles;

    #endregion

    #region SFX

    [Header("SFX")]
    [SerializeField]
    protected AudioClip m_ItemSnapSFX;

    [SerializeField]
    protected AudioClip m_ItemInSFX;

    #endregion






    private Vector3 m_TempVector;

    /// <summary>
    /// Previous depth from previous visit
    /// </summary>
    private float m_StartingDepth;

    private eCharacterId m_Character;

    private bool m_IsActive;

    #region Properties

    /// <summary>
    /// Determines if the stickers should be saved
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsActive {

        get {
            return m_IsActive;
        }

        set {
            m_IsActive = value;
        }
    }

    #endregion

    #region Save

    /// <summary>
    /// Each list is kept newest-first: index 0 is the most recently added or touched sticker, and
    /// ReorderStickerDepth turns list position into z depth.
    /// </summary>
    Dictionary<eStickerType, List<DecorationTransformableController>> m_StickersOnStagePerCategory = new Dictionary<eStickerType, List<DecorationTransformableController>>();

    /// <summary>
    /// Saves the stickers if the app is paused
    /// </summary>
    /// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
    protected void OnApplicationPause(bool pauseStatus) {
        // Only the pause transition saves; resuming does not reload, so the saved layout is the
        // one from the moment of pausing.
        if( pauseStatus ) {
            SaveStickers();
        }
    }

    /// <summary>
    /// Save the stickers if the app closes
    /// </summary>
    protected void OnApplicationQuit() {
        SaveStickers();
    }

    #endregion

    /// <summary>
    /// Sets element
    /// Loads the stickers
    /// </summary>
    /// <param name="character">Character.</param>
    public void Init(eCharacterId character) {

        // The bounds collider is resized to the span between the two limit markers, so it must be
        // set before LoadStickers clamps loaded stickers into it.
        if( m_LeftLimit != null && m_RightLimit != null ) {
            // Example: limits at x = -400 and x = 400 give a width of 800; the height comes from
            // their y difference, so markers at the same height give a zero height.
            m_TempVector.x = m_RightLimit.position.x - m_LeftLimit.position.x;
            m_TempVector.y = m_RightLimit.position.y - m_LeftLimit.position.y;

            m_DecorationSceneBounds.size = m_TempVector;
        }

        // Must be set before LoadStickers, since the save key is built from it.
        m_Character = character;

        // Load the stickers
        LoadStickers();
    }

    /// <summary>
    /// Add a sticker to the decoration scene
    /// Record a telemetry event
    /// </summary>
    /// <returns>The sticker from tap.</returns>
    /// <param name="itemId">Item identifier.</param>
    public override DroppedItem AddStickerFromTap( string itemId ) {
        // Record placed item telemetry event
        Telemetry.RoomDecoration_Placed(itemId);

        // The base call places the sticker, and the tap pose below is copied onto the container
        // while the child controller is reset to identity, so later drags move the container as
        // one unit.
        DroppedItem newSticker = base.AddStickerFromTap(itemId);

        DecorationTransformableController decorController = newSticker.GetComponentInChildren<DecorationTransformableController>();

        // Set Sticker position, scale and rotation same as tapped item
        newSticker.transform.position = new Vector3(decorController.TapPosition.x, decorController.TapPosition.y, decorController.transform.position.z);
        decorController.transform.localPosition = Vector3.zero;

        newSticker.transform.SetLossyScale(decorController.TapScale);
        // Only the x scale is kept as the ratio, so this assumes the tap scale is uniform.
        decorController.CurrentScaleRatio = decorController.TapScale.x;
        decorController.transform.localScale = Vector3.one;

        newSticker.transform.eulerAngles = new Vector3(0, 0, decorController.TapRotation);
        decorController.transform.localEulerAngles = Vector3.zero;

        decorController.PlayLoopingSFX();
        decorController.PlayOneShotSFX();

        // Reset Sticker reveal particle
        if( m_RevealParticles != null ) {
            PlayReveal(decorController.transform.position);
        }

        return newSticker;
    }

    /// <summary>
    /// Play particle and change layer on object being dragged
    /// </summary>
    /// <returns>The sticker dragged.</returns>
    /// <param name="itemContainer">Item container.</param>
    public override DroppedItem AddStickerDragged(ItemContainer itemContainer) {
        // Record placed item telemetry event
        Telemetry.RoomDecoration_Placed(itemContainer.ScrollDataItem.m_ItemId);

        // Dragged stickers take the pose of the scroll item at release; AddSticker has already
        // played the one-shot, so the PlayOneShotSFX below can sound twice when no start clip is
        // set.
        var newSticker = AddSticker(itemContainer.m_ItemId, itemContainer.CurrentTouchedPosition, itemContainer.transform.eulerAngles, itemContainer.transform.lossyScale);

        // Play the sounds of the added sticker
        var decorController = newSticker.GetComponentInChildren<DecorationTransformableController>();
        if(decorController != null) {
            decorController.PlayLoopingSFX();
            decorController.PlayOneShotSFX();
        }

        // Reset Sticker reveal particle
        if( m_RevealParticles != null && newSticker != null ) {
            PlayReveal(newSticker.transform.position);
        }

        return newSticker;
    }
    
    /// <summary>
    /// Add Sticker to decoration scene
    /// </summary>
    /// <param name="stickerId"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="scale"></param>
    /// <param name="parameters"></param>
    /// <param name="isLoading"></param>
    public override DroppedItem AddSticker(string stickerId, Vector3 position, Vector3 rotation, Vector3 scale, Dictionary<string, string> parameters = null, bool isLoading = false) {
        var newSticker = base.AddSticker(stickerId, position, rotation, scale, parameters, isLoading);
        
        var decorController = newSticker.GetComponentInChildren<DecorationTransformableController>();

        if(decorController != null) {

            // Category lists are created lazily on first use of a type.
            if(!m_StickersOnStagePerCategory.ContainsKey(decorController.m_StickerType)) {
                m_StickersOnStagePerCategory.Add(decorController.m_StickerType, new List<DecorationTransformableController>());
            }

            // Inserted at the front so the newest sticker of a category gets index 0 in
            // ReorderStickerDepth.
            m_StickersOnStagePerCategory[decorController.m_StickerType].Insert(0, decorController);

            if(m_BackMiddleStickerParent != null) {
                newSticker.transform.parent = m_BackMiddleStickerParent;
                if(decorController.m_StickerType == eStickerType.FRONT) {
                    // FRONT stickers stay on the GUI layer permanently; OnStickerTouchEnded only
                    // restores Default for the other types.
                    decorController.gameObject.ChangeLayersRecursively("GUI");
                }
            }

            // Loaded stickers start their looping sound and reset the child transform silently;
            // new placements only play the one-shot.
            if(isLoading) {
                decorController.PlayLoopingSFX();
                decorController.transform.localScale = Vector3.one;
                decorController.transform.localEulerAngles = Vector3.zero;
            }
            else {
                decorController.PlayOneShotSFX();
            }
        }

        // Depth is recomputed for every category, not only the new sticker's, because each insert
        // shifts the indices of the others.
        ReorderStickerDepth();

        // The clamp returns an offset that is added to the position, pulling the sticker back
        // inside the scene bounds.
        if(decorController != null) {
            decorController.transform.position += GenericFunctions.ClampObjectPosition(decorController.gameObject, m_DecorationSceneBounds);

            NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY, decorController.gameObject);
        }

        return newSticker;
    }

    /// <summary>
    /// Remove stickers from the decoration screen
    /// </summary>
    /// <param name="stickerContainer"></param>
    public override void RemoveSticker(GameObject stickerContainer) {
        var decorController = stickerContainer.GetComponentInChildren<DecorationTransformableController>();

        if(decorController != null) {
            // Assumes the category list already exists; a sticker never added through AddSticker
            // makes this indexer throw.
            m_StickersOnStagePerCategory[decorController.m_StickerType].Remove(decorController);
        }

        base.RemoveSticker(stickerContainer);
    }

    public virtual void RemoveSticker(string itemId) {
        // Finds the first sticker with a matching item id; if there is none, null is passed on.
        RemoveSticker(m_StickersOnStage.Find(x => x.GetComponentInChildren<DroppedItem>().ItemId.Equals(itemId)));
    }

    #region Persistence

    /// <summary>
    /// Saves the stickers into a xml file
    /// </summary>
    public void SaveStickers() {
        // Nothing is written while the manager is inactive or the save manager is gone, so the
        // last stored layout stays.
        if(!SaveManager.IsInstanceNull && IsActive) {
            SaveManager.Instance.Save(string.Format(STICKER_SAVE_KEY, m_Character), CreationToXML());
        }
    }

    /// <summary>
    /// Loads the stickers from a xml file
    /// </summary>
    private void LoadStickers() {
        string decorationStickers = SaveManager.Instance.Load(string.Format(STICKER_SAVE_KEY, m_Character), string.Empty);
        if(!string.IsNullOrEmpty(decorationStickers)) {
            // An empty or missing save leaves the scene empty but still runs the zoom adjustment.
            XMLToCreation(decorationStickers);
        }

        // Readjust the position and scale of the stickers
        ResizeStickersForZoom();
    }

    #endregion

    #region Input Reactions

    /// <summary>
    /// On touch moved, ned to change the z position to be higher than the stickers on board so that it is over it
    /// </summary>
    /// <param name="stickerObj"></param>
    /// <param name="touchPosition"></param>
    protected override void OnStickerTouchMove(GameObject stickerObj, Vector3 touchPosition) {
        // Touch events arrive on the child controller, while the container (its parent) is the
        // object that moves and gets clamped.
        base.OnStickerTouchMove(stickerObj.transform.parent.gameObject, touchPosition);

        // Change the sticker layer to GUI so it doesn't collide with the stickers beneath it
        stickerObj.transform.parent.gameObject.ChangeLayersRecursively("GUI");

        // Change the z position of the sticker so that it always appears on top of the stickers beneath it
        m_TempVector = stickerObj.transform.parent.position;
        // Pulled to z = -70 so the dragged sticker draws above all placed stickers until
        // ReorderStickerDepth restores its depth on release.
        m_TempVector.z = -70;
        stickerObj.transform.parent.position = m_TempVector;

        // Stop reveal particles if they are playing
        if( m_RevealParticles != null && m_RevealParticles.isPlaying ) {
            m_RevealParticles.Stop();
            m_RevealParticles.gameObject.SetActive(false);
        }

        // The clamp is applied to the child each move, so the sticker cannot be dragged out of the
        // scene bounds.
        stickerObj.transform.position += GenericFunctions.ClampObjectPosition(stickerObj, m_DecorationSceneBounds);

        NotifyObservers(eStableFtuxStateId.DRAGGING_ITEM);
    }
    
    /// <summary>
    /// Change the the layer back to default after the item is no longer being dragged
    /// </summary>
    /// <param name="stickerObj"></param>
    /// <param name="touchPosition"></param>
    protected override void OnStickerTouchEnded(GameObject stickerObj, Vector3 touchPosition) {
        base.OnStickerTouchEnded(stickerObj.transform.parent.gameObject, touchPosition);

        var decorController = stickerObj.GetComponentInChildren<DecorationTransformableController>();

        if(decorController.m_StickerType != eStickerType.FRONT) {
            // FRONT stickers are left on GUI so they keep drawing and colliding above the others.
            decorController.transform.parent.gameObject.ChangeLayersRecursively("Default");
        }

        ReorderStickerDepth();

        NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY, stickerObj);

        NotifyObservers("User_Inactive");
    }

    #endregion

    protected override void OnStickerTouchBegin(GameObject stickerObj) {
        var decorController = stickerObj.GetComponentInChildren<DecorationTransformableController>();

        // Touching a sticker moves it to index 0 of its category.
        if(decorController != null && m_StickersOnStagePerCategory[decorController.m_StickerType].Contains(decorController)) {
            m_StickersOnStagePerCategory[decorController.m_StickerType].Remove(decorController);
            m_StickersOnStagePerCategory[decorController.m_StickerType].Insert(0, decorController);

            decorController.PlayOneShotSFX();
        }

        base.OnStickerTouchBegin(stickerObj);
    }

    /// <summary>
    /// Rearranges the orders
    /// The Last added stickers will go to the front most position
    /// </summary>
    protected override void ReorderStickerDepth() {

        foreach(var itemList in m_StickersOnStagePerCategory) {
            for(int i = 0; i < itemList.Value.Count; i++) {
                var item = itemList.Value[i].transform;
                // Example: with an anchor z of 10 and a depth offset of -1, indices 0, 1 and 2 sit
                // at z = 10, 9 and 8, and the sign of the offset decides which end is in front.
                item.parent.position = new Vector3(item.parent.position.x, item.parent.position.y, m_StickerDefaultDepth[(int)itemList.Key].position.z + (i * m_DropItemDepthOffset));
            }
        }
    }

    #region Reveal Particles

    /// <summary>
    /// Play Reveal Particle Effect
    /// Move it to given position
    /// </summary>
    /// <param name="pos">Position of the particle system</param>
    protected void PlayReveal(Vector3 pos) {
        // Stop playing reveal particles
        m_RevealParticles.Stop();
        // Deactivating and reactivating restarts the effect from a clean state even if it was
        // still playing.
        m_RevealParticles.gameObject.SetActive(false);

        // Set reveal particles position
        m_TempVector = pos - Vector3.forward;
        // Moved one unit toward -z so the particles sit in front of the sticker.
        m_RevealParticles.gameObject.transform.position = m_TempVector;
        m_RevealParticles.gameObject.SetActive(true);

        // Play Reveal particles
        m_RevealParticles.Play();

        AudioManager.Instance.PlaySFX(m_ItemInSFX);
    }

    #endregion

    #region Zooming Adjustments

    /// <summary>
    /// Slightly adjust the scale and position of the stickers
    /// </summary>
    private void ResizeStickersForZoom() {

        Vector3 newPosition = Vector3.zero;

        for(int i = 0; i < m_StickersOnStage.Count; i++) {
            // Undoes the transition zoom on each loaded sticker: scale drops by the zoom addition,
            // and position is pulled toward the origin by the same fraction.
            m_StickersOnStage[i].transform.localScale -= StableView.TRANSITION_ZOOM_ADDITION;

            newPosition.x = m_StickersOnStage[i].transform.position.x * StableView.TRANSITION_ZOOM_ADDITION.x;
            newPosition.y = m_StickersOnStage[i].transform.position.y * StableView.TRANSITION_ZOOM_ADDITION.y;

            // Example: with an addition of 0.1, a sticker at x = 200 moves to x = 180.
            m_StickersOnStage[i].transform.position -= newPosition;
        }
    }

    #endregion
}
