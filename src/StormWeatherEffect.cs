/*
 * Extends the rain effect with lightning, which is initialized along with the rain, starts only
 * once the fade-in finishes, and stops whenever the effect is stopped, including immediate stops.
 */
using System;
using UnityEngine;

public class StormWeatherEffect : RainWeatherEffect
{
    [Header("Storm")]
    [SerializeField] protected LightningController m_LightningController;

    public override void Initialize()
    {
        base.Initialize();

        m_LightningController.Initialize();
    }

    public override void StopEffect(bool immediate = false, Action onDone = null)
    {
        base.StopEffect(immediate, onDone);

        m_LightningController.StopLightning();
    }

    protected override void OnFadeInDone()
    {
        base.OnFadeInDone();

        m_LightningController.StartLightning();
    }
}
