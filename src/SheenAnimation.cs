using UnityEngine;

/// <summary>
/// Defines the sheen animation that will move 
/// across the bottom of the scroll box parent
/// </summary>
public class SheenAnimation : SheenAnimationBase {

    /// <summary>
    /// How long before the sheen starts again
    /// </summary>
    private const float SHEEN_WAIT_TIME = 10 ;

    /// <summary>
    /// Amount of time that has passed since sheen has started moving
    /// </summary>
    private Timer m_Timer;

    #region MonoBehaviour cycle
    
    protected override void Awake() {
        // The sheen waits this many seconds before each pass.
        m_Timer = new Timer(SHEEN_WAIT_TIME);
        
        m_Timer.Start();
        
        base.Awake();
    }

    private void Update() {
        m_Timer.Update();

        //To force update on resolution change
        GetPoints();

        // Save transform data to not lose it as we move it
        m_CurrentSheetPosition = transform.position;
        // Rotation is forced to identity so the sheen moves flat even under a rotated parent.
        transform.rotation = Quaternion.identity;

        // Only move the animation after a certain timewait
        if(m_Timer.IsDone) {
            MoveSheen();
        }

        else {
            // Held at the start point while waiting.
            ResetSheen();
        }

        // If the animation has passed the defined end point
        // Restart it from the beginning
        if(m_CurrentSheetPosition.x < m_EndAnimationPosition.x) {
            ResetSheen();
            m_Timer.Restart();
        }

        // Reupdate transform with new data
        transform.position = m_CurrentSheetPosition;
    }

    #endregion
}
