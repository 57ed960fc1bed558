/*
 * Slides the top and bottom letterbox bars on and off screen with linear iTween moves and shows
 * the in-game HUD. Start places each bar off to the side by its x scale and records its y.
 * MoveBarsIn slides both bars to x 0 at those recorded heights. MoveBarsOut keeps x at 0 and
 * pushes each bar vertically by its y scale from where it currently is. Initialize should come
 * before ShowUI, since the FTUX flag decides whether hearts appear.
 */
using UnityEngine;
using System.Collections;
using System;

public class WidescreenBars : MonoBehaviour
{
    /// <summary>
    /// Default duration in seconds of each bar move.
    /// </summary>
    public const float BAR_MOVE_TIME = 0.5f;
    public const float BAR_HEIGHT = 125f;
    
    // BARS
    [Header("Bars")]
    [SerializeField] private Transform m_TopBar;
    [SerializeField] private Transform m_BottomBar;	   
    
    // UI
    [Header("UI")]
    [SerializeField] private PetalMeter m_PetalMeter;
    [SerializeField] private PowerupUI m_PowerUpMeter;
    [SerializeField] private InGameEmberUI m_EmberUI;
    [SerializeField] private HealthUIController m_HeartUI;

    private bool m_IsFtux;

    private bool m_IsMovedIn = false;
    /// <summary>
    /// Reports the last requested state, set as soon as a move begins rather than when it finishes.
    /// </summary>
    public bool IsMovedIn { get { return m_IsMovedIn; } }    

    // The bars' heights on screen, to which moving in brings them back after MoveBarsOut.
    private float m_TopBarY;
    private float m_BottomBarY;

    private void Start()
    {
        // The top bar starts off to the left and the bottom bar off to the right, each by a
        // distance equal to its width scale.
        m_TopBar.transform.position = new Vector3(-m_TopBar.transform.localScale.x, m_TopBar.transform.position.y, m_TopBar.transform.position.z);
        m_BottomBar.transform.position = new Vector3(m_BottomBar.transform.localScale.x, m_BottomBar.transform.position.y, m_BottomBar.transform.position.z);
        m_TopBarY = m_TopBar.transform.position.y;
        m_BottomBarY = m_BottomBar.transform.position.y;
    }

    public void Initialize(bool isFtux)
    {
        m_IsFtux = isFtux;
    }

    public void MoveBarsIn(Action onComplete = null, GameObject onCompleteTarget = null)
    {
        MoveBar(m_TopBar.gameObject, new Vector3(0f, m_TopBarY, m_TopBar.transform.position.z), BAR_MOVE_TIME);
        // Only the bottom bar's move carries the completion callback, so it fires once, when that
        // bar arrives.
        MoveBar(m_BottomBar.gameObject, new Vector3(0f, m_BottomBarY, m_BottomBar.transform.position.z), BAR_MOVE_TIME, onComplete, onCompleteTarget);
        m_IsMovedIn = true;
    }

    public void MoveBarsOut(float time = BAR_MOVE_TIME)
    {
        // The top bar moves up and the bottom bar moves down by their own heights. Calling this
        // twice in a row pushes them a second bar height further.
        MoveBar(m_TopBar.gameObject, new Vector3(0f, m_TopBar.transform.position.y + m_TopBar.transform.localScale.y, m_TopBar.transform.position.z), time);
        MoveBar(m_BottomBar.gameObject, new Vector3(0f, m_BottomBar.transform.position.y - m_BottomBar.transform.localScale.y, m_BottomBar.transform.position.z), time);
        m_IsMovedIn = false;
    }

    public void ShowUI()
    {
        m_PetalMeter.Show();
        m_PowerUpMeter.ShowPanel();
        m_EmberUI.Show(null);
        // Hearts stay hidden during the FTUX, and m_IsFtux is false until Initialize sets it.
        if (!m_IsFtux)
            m_HeartUI.ShowHealthDisplay(true);
    }

    private void MoveBar(GameObject go, Vector3 position, float time, Action onComplete = null, GameObject onCompleteTarget = null)
    {
        Hashtable iTweenHash = new Hashtable();
        iTweenHash.Add("position", position);
        iTweenHash.Add("time", time);
        iTweenHash.Add("easetype", iTween.EaseType.linear);
        // iTween calls the completion by method name on the target object, so both the callback
        // and the target must be given, and the method must exist on that target.
        if (onComplete != null && onCompleteTarget != null)
        {
            iTweenHash.Add("oncomplete", onComplete.Method.Name);
            iTweenHash.Add("oncompletetarget", onCompleteTarget);
        }
        iTween.MoveTo(go, iTweenHash);
    }
}
