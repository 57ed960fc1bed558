using UnityEngine;

/// <summary>
/// The trail shared by the plain colour brushes: its particles take the brush's colour ramp.
/// </summary>
public class ColouredBrushTrail : BrushTrail
{
    private const string COLOR_RAMP_PATH = "Textures/BrushColourRamps/ColRamp_{0}Particle";
    private const string RAMP_PROPERTY = "_RampTex";

    public void Initialize(eBrushId brushId, float visibilityRatio)
    {
        Texture ramp = Resources.Load<Texture>(string.Format(COLOR_RAMP_PATH, brushId));

        if (ramp != null)
        {
            foreach (ParticleSystemRenderer particleRenderer in GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                // Material is an instance per renderer, so the shared asset keeps its ramp.
                if (particleRenderer.material.HasProperty(RAMP_PROPERTY))
                {
                    particleRenderer.material.SetTexture(RAMP_PROPERTY, ramp);
                }
            }
        }

        Initialize(visibilityRatio);
    }
}
