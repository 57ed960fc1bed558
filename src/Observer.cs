using UnityEngine;

/// <summary>
/// Component that receives broadcasts from the subjects it registers with.
/// </summary>
public class Observer : MonoBehaviour, IObserver
{
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void OnNotify(ISubject aSubject, object aArgs)
    {
    }
}
