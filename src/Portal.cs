using UnityEngine;

/// <summary>
/// Portal.
/// </summary>
public class Portal : PathItem
{
    /// <summary>
    /// Handles the hit by requesting the portal to be repooled.
    /// </summary>
    public override void OnHit(bool gameOver = false)
    {
        // Trigger handling.
        NotifyObservers(EVENT_TRIGGER_REPOOL);
    }
}
