/// <summary>
/// The game-wide events. A listener handles an event in a method with the event's name that takes
/// (object sender, params object[] args).
/// </summary>
public enum GameEvent
{
    OnItemCollected,
    OnObstacleJumped,
    OnObstacleHit,
    OnChasmHit,
    OnObstacleDestroyed,
    OnDynamicObstacleTriggered,
    OnLightningObstacleStruck,
    OnCameraObstacleHit,
    GenerateHiddenEmber,
    TriggerHeavyLanding,
    OnHeavyLanding,
    OnSpeedBurstTriggered,
    OnSegmentCompleted,
    OnBiomeCompleted,
    OnEndOfBiomeInitiated,
    OnPortalCollision,
    OnBreakAwayInitiated,
    OnRespawnRequired,
    OnRespawned,
    OnRunCompleted
}
