using UnityEngine;

/// <summary>
/// The first scene's object: creates the managers and has FlowManager open the first view.
/// </summary>
public class AppStart : MonoBehaviour
{
    private const string START_ACTION = "START";

    private void Awake()
    {
        gameObject.AddComponent<FlowManager>();
        FlowManager.Instance.TriggerAction(START_ACTION);
    }
}
