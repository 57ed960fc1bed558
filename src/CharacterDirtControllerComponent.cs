/*
 * Shows a character's dirtiness on its materials and, optionally, with dust particles. Initialize
 * finds the hair (or tail) and body renderers by the anchor name. LoadDirt then runs at start, on
 * Refresh and on each data update. It writes per-body-part dirt into a body material colour and
 * head dirt into the hair material. While overall cleanliness is below 0.4 it spawns a dirt cloud
 * once and scales it, stopping it when cleanliness rises again.
 */
using UnityEngine;
using System.Collections.Generic;
using JalriZa.Extensions;

public class CharacterDirtControllerComponent : CharacterComponent
{
    private const string PARTICLE_PATH = "Prefabs/Scenes/Stable/Dirt/DirtCloudParticleSystemBody";

    private const float DIRT_CLOUD_ACTIVATE_VALUE = 0.4f;
	private const float DIRT_MAX_PARTICLE_EMISSION = 10f;

    private const string HAIR_SUFFIX = "_Hair";
    private const string TAIL_SUFFIX = "_Tail";

    private const string SHADER_DIRT = "_Dirt";
    private const string SHADER_DIRT_TEX = "_SrcTex";

    private const float MAX_COLOUR_VALUE_FOR_DIRT = 0.7058824f; // 180/255

    [SerializeField] private string m_BodyAnchor = string.Empty;

    [Header("Hair Dirt Textures")]
    [SerializeField] protected Texture m_DirtPattern;
    [SerializeField] private bool m_UseDirtClouds = false;

    private Renderer m_DirtRenderer;
    private Renderer m_HairRenderer;

    private bool m_IsLowEndAndroid = false;

    private GameObject m_DirtParticleSystem;
    private Dictionary<ParticleSystem, float> m_ParticleSystems = new Dictionary<ParticleSystem, float>();
    private ParticleSystem.EmissionModule m_ParticleEmissonModule;
    private ParticleSystem.MinMaxCurve m_ParticleMinMaxCurve;

	public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        // Hair is looked for first; a tail is tried only when no hair is found.
        Transform hairTransform = null;
        (m_BodyAnchor + HAIR_SUFFIX).FindTransformContainingName(transform.parent, ref hairTransform, false, false);
        if (hairTransform != null)
        {
            m_HairRenderer = hairTransform.GetComponent<Renderer>();
        }
        else
        {
            (m_BodyAnchor + TAIL_SUFFIX).FindTransformContainingName(transform.parent, ref hairTransform, false, false);
            if (hairTransform != null)
            {
                m_HairRenderer = hairTransform.GetComponent<Renderer>();
            }
        }

        if (m_HairRenderer != null && m_DirtPattern != null)
        {
            // Set on the shared material, so every renderer using that material gets the pattern.
            m_HairRenderer.sharedMaterial.SetTexture(SHADER_DIRT_TEX, m_DirtPattern);
        }

        // Registers for data updates; it must come before LoadDirt, which reads m_CharacterData.
        base.Initialize(characterId, characterData);

        Transform bodyTransform = null;
        m_BodyAnchor.FindTransformContainingName(transform.parent, ref bodyTransform, true, false);
        if (bodyTransform != null)
        {
            m_DirtRenderer = bodyTransform.gameObject.GetComponent<Renderer>();
        }
        else
        {
            Debug.LogError(m_BodyAnchor + " was not found");
        }

		LoadDirt();
    }

    public override void Refresh()
    {
        LoadDirt();
    }

    protected override void OnDataUpdated()
    {
        LoadDirt();
    }

	private void LoadDirt()
    {
		// Dirt per channel is 1 minus cleanliness: body in red, legs in green, head in blue.
		Color dirtColor = new Color(1f - m_CharacterData.GetCleanliness(eBodyPartId.BODY),
									1f - m_CharacterData.GetCleanliness(eBodyPartId.LEGS),
                                    1f - m_CharacterData.GetCleanliness(eBodyPartId.HEAD));

        
        if (m_DirtRenderer != null)
        {
            // material gives this renderer its own material instance. Scaling by the constant also
            // scales alpha: body cleanliness 0.25 gives red 0.75 × 0.706 ≈ 0.53, and alpha becomes
            // 0.706.
            m_DirtRenderer.material.SetColor("_Color2", dirtColor * MAX_COLOUR_VALUE_FOR_DIRT);
            // From here on dirtColor holds the body material's _Color3, which tints the particles
            // below.
            dirtColor = m_DirtRenderer.material.GetColor("_Color3");
        }

        if (m_HairRenderer != null)
        {
            float dirt = 1f - m_CharacterData.GetCleanliness(eBodyPartId.HEAD);
            // Head dirt goes to the shared hair material and so to every renderer using it.
            m_HairRenderer.sharedMaterial.SetFloat(SHADER_DIRT, dirt);
        }
        
        if (m_CharacterData.Cleanliness < DIRT_CLOUD_ACTIVATE_VALUE && m_UseDirtClouds)
        {
            // We check the particle system isn't active yet.
            if (m_DirtParticleSystem == null)
            {
                // Created once and parented under the body renderer; each system's original
                // constant rate is stored as the base for later scaling.
                m_DirtParticleSystem = Instantiate(Resources.Load<GameObject>(PARTICLE_PATH), m_DirtRenderer.gameObject.transform) as GameObject;
                ParticleSystem[] particles = m_DirtParticleSystem.GetComponentsInChildren<ParticleSystem>();
                for(int particleCount = 0; particleCount < particles.Length; particleCount++)
                {
                    m_ParticleSystems.Add(particles[particleCount], particles[particleCount].emission.rateOverTime.constant);
                }
            }

            // We check if the new active particle system is instantiated.
            if (m_DirtParticleSystem != null)
            {
                // Scales the original emission rate between 0 and 1. (1 being max dirty, 0 being clean)
                float dirtCloudIntensity = 1f - (m_CharacterData.Cleanliness / DIRT_CLOUD_ACTIVATE_VALUE);
                // Example: cleanliness 0.2 gives intensity 1 − 0.2/0.4 = 0.5, so a base rate of 10
                // becomes 5; at cleanliness 0 the full base rate is used.
                foreach(ParticleSystem particle in m_ParticleSystems.Keys)
                {
                    // The emission module is a handle; the curve is copied, changed and assigned
                    // back for the new rate to take effect.
                    m_ParticleEmissonModule = particle.emission;
                    m_ParticleMinMaxCurve = m_ParticleEmissonModule.rateOverTime;
                    // We use RoundToInt because we don't want to ever subtract more then we need to.
                    m_ParticleMinMaxCurve.constant = Mathf.RoundToInt(dirtCloudIntensity * m_ParticleSystems[particle]);
                    m_ParticleEmissonModule.rateOverTime = m_ParticleMinMaxCurve;

                    ParticleSystemRenderer renderer = particle.GetComponentInChildren<ParticleSystemRenderer>();
                    if (renderer != null && renderer.material.HasProperty("_Color"))
                    {
                        renderer.material.SetColor("_Color", dirtColor);
                    }

                    if (!particle.isPlaying)
                    {
                        particle.Play();
                    }
                }
            }
        }
        else if (m_DirtParticleSystem != null && m_ParticleSystems.Count > 0)
        {
            // Systems are stopped but kept, so a later drop in cleanliness reuses them without
            // instantiating again.
            foreach(ParticleSystem particle in m_ParticleSystems.Keys)
            {
                if(particle.isPlaying)
                {
                    particle.Stop();
                }
            }
        }
    }
}
