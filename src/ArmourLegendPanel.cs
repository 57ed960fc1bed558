/*
 * Relays every touch on the legend's panel to the ArmourLegend that initialized it, so the opened
 * panel responds like the legend itself. Registration happens only in Initialize, and OnDestroy
 * unregisters only when a legend was set.
 */
using UnityEngine;

public class ArmourLegendPanel : MonoBehaviour, ITouchable {
    [SerializeField] private bool m_SwallowsTouches;

    [Header("Touch Functionality")]
    [SerializeField]
    private TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    [SerializeField]
    private bool m_HandleMultipleTouches = true;

    /// <summary>
    /// Set only by Initialize with a non-null legend, and dereferenced by every touch method.
    /// </summary>
    private ArmourLegend m_Legend;
    private TouchableComponent m_TouchableComponent;

	//------------------------------------------------------------
	void OnDestroy() {
        if (m_Legend != null) {
            UnregisterTouchComponent();
        }
    }

	//------------------------------------------------------------
	public void Initialize(ArmourLegend armourLegend) {
        if (armourLegend != null) {
            m_Legend = armourLegend;
            // Registration waits until the legend is known, so no touch arrives while m_Legend is
            // still null.
            RegisterTouchComponent();
        }
    }

	//------------------------------------------------------------
	void RegisterTouchComponent()
    {
        // Guards against registering twice if Initialize is called again.
        if (m_TouchableComponent == null)
        {
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
            m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultipleTouches;
            m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowsTouches;
        }
    }

    //------------------------------------------------------------
    void UnregisterTouchComponent()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    //------------------------------------------------------------
    //------------------------------------------------------------
    public bool OnTouchBegan(TouchEvent evt) {
        // The legend's result is returned unchanged, so while the legend is disabled this panel
        // also returns false.
        return m_Legend.OnTouchBegan(evt);
    }

	//------------------------------------------------------------
	public void OnTouchMoved(TouchEvent evt) { 
        m_Legend.OnTouchMoved(evt);
    }

	//------------------------------------------------------------
	public void OnTouchEnded(TouchEvent evt) { 
        m_Legend.OnTouchEnded(evt);
    }
}
