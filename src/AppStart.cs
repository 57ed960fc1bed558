using UnityEngine;
using JalriZa.Extensions;

/// <summary>
/// The first scene's object: creates the managers and has FlowManager open the first view.
/// </summary>
public class AppStart : MonoBehaviour
{
    private const string START_ACTION = "START";

    private void Awake()
    {
        StableDataManager.Instance.Initialize();
        AchievementManager.Instance.Initialize();
        EmberManager.PrewarmInstance();
        // Segments are built with the obstacles, so those come first.
        ObstacleManager.Instance.Initialize();
        SegmentManager.Instance.Initialize();
        BiomeManager.Instance.Initialize();
        SegmentSequencerManager.Instance.Initialize();
        StoreExtensions.InitializeCharacterEmberPacks();

        gameObject.AddComponent<MoreAppsManager>();
        gameObject.AddComponent<FlowManager>();
        FlowManager.Instance.TriggerAction(START_ACTION);
    }
}
