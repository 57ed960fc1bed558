using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the logo for a moment, then goes on to the intro.
/// </summary>
public class SplashView : View
{
    private const string GO_TO_INTRO_ACTION = "GO_TO_INTRO";

    [SerializeField]
    private float m_Duration = 1.0f;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        StartCoroutine(WaitAndContinue());
    }

    private IEnumerator WaitAndContinue()
    {
        yield return new WaitForSeconds(m_Duration);
        FlowManager.Instance.TriggerAction(GO_TO_INTRO_ACTION);
    }
}
