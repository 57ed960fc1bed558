/*
 * On fire, shows an age gate with the leaving flag set, and only when it succeeds triggers the
 * settings flow action with the scene loaded additively.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class CustomInfoMenuButton : JalrizaUIButton
{
    private const string GO_TO_SETTINGS = "GO_TO_SETTINGS";
    static Action s_CachedAction;
    public override void OnButtonFire()
    {
        base.OnButtonFire();
        var ageGate = new TelraTia.AgeGates.AgeGateBuilder();
        ageGate.ShowLeavingAgeGate = true;
        ageGate.Succeeded += () => {
            FlowManager.Instance.TriggerAction(GO_TO_SETTINGS, null, null, LoadSceneMode.Additive);
        };
        ageGate.ShowAgeGate();
    }

}
