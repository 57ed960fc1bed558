/*
 * Initialize(int) takes the ramp texture for a state index and finds transforms under
 * m_BaseTransform whose names contain a listed name and that carry a Renderer. It points their
 * materials, or those of their LandanoSprite mesh renderers, at private copies. It then sets the
 * shader and _RampTex on every copy made so far. The copy table persists between calls, so each
 * call also retints copies made earlier. Initialize(Transform, int) only sets the base transform
 * and must come before Initialize(int) to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.Rendering.ColorRamps;
using JalriZa.Extensions;

/// <summary>
/// Like ApplyColorRamp but with ramp resources. It can limit itself to LandanoSprite renderers and
/// reapplies work on every call.
/// </summary>
public class ApplyProgressionShader : MonoBehaviour
{
	#region Variables
	private const string COLOR_BALANCE_SHADER = "TelraTia/Color Ramp Desaturated Simple";
	
	[SerializeField]
	private Transform m_BaseTransform;
	[SerializeField]
	private List<ColorRampResource> m_ColorRamps;
	[SerializeField]
	private List<string> m_TransformNames = new List<string>();
	[SerializeField]
	private bool m_UseLandanoSprites = true;
    /// <summary>
    /// Texture of the selected ramp, held for the final shader step.
    /// </summary>
    private Texture2D m_RampTex;
    private int m_ProgressionState;

	private Dictionary<Material, Material> m_DuplicateMaterials = new Dictionary<Material, Material>();
	private List<LandanoSprite> m_AffectedSprites = new List<LandanoSprite>();
	#endregion

	#region Main Methods
	/// <summary>
	/// Keeps the serialized base transform when null is passed; this overload applies no ramp.
	/// </summary>
	public void Initialize(Transform baseTransform, int stateIndex)
	{
		m_BaseTransform = baseTransform ?? m_BaseTransform;
	}

	public void Initialize(int stateIndex)
	{
        m_ProgressionState = stateIndex;
		// An index past the end of the list leaves everything unchanged. With three ramps, states
		// 0 to 2 apply and state 3 returns here.
		if(m_ProgressionState >= m_ColorRamps.Count)
		{
			return;
		}

        m_RampTex = m_ColorRamps[m_ProgressionState].Texture;

		var transforms = new List<Transform>();
		foreach(var transformName in m_TransformNames)
		{
			TransformExtensions.FindAllTransformsContainingName(transformName, m_BaseTransform, ref transforms, false, false);
		}
		// The name search can return transforms without a Renderer of their own; these are dropped
		// before materials are swapped.
		transforms.RemoveAll(transform => transform.GetComponent<Renderer>() == null);

		if(m_UseLandanoSprites)
		{
			// GO through each transform name
			//	if in the dictionary, swap the sharedMaterial
			LandanoSprite sprite = null;
			foreach(var transform in transforms)
			{
				sprite = transform.GetComponentInChildren<LandanoSprite>();
				if(sprite != null)
				{
					// Copies are made from the renderer's current material; a copy is also keyed to
					// itself, so on a second call the copy is reused.
					if(!m_DuplicateMaterials.Keys.Contains(sprite.MeshRenderer.sharedMaterial))
					{
						// The copy is keyed both by its source and by itself. A renderer already
						// showing the copy then maps back to the same copy instead of getting a
						// new one.
						Material copy = Instantiate(sprite.MeshRenderer.sharedMaterial);
						m_DuplicateMaterials.Add(sprite.MeshRenderer.sharedMaterial, copy);
						m_DuplicateMaterials.Add(copy, copy);
					}
					
					sprite.MeshRenderer.sharedMaterial = m_DuplicateMaterials[sprite.MeshRenderer.sharedMaterial];

					m_AffectedSprites.Add(sprite);
				}
			}
		}
		else
		{
			Renderer renderer = null;
			foreach(var transform in transforms)
			{
				renderer = transform.GetComponentInChildren<Renderer>();
				if(renderer != null)
				{
					if(!m_DuplicateMaterials.Keys.Contains(renderer.sharedMaterial))
					{
						Material copy = Instantiate(renderer.sharedMaterial);
						m_DuplicateMaterials.Add(renderer.sharedMaterial, copy);
						m_DuplicateMaterials.Add(copy, copy);
					}
					
					renderer.sharedMaterial = m_DuplicateMaterials[renderer.sharedMaterial];
				}
			}
		}

		// If the shader is missing, the copies keep their source shader and no ramp is set, and an
		// error is logged instead.
		var shader = Shader.Find(COLOR_BALANCE_SHADER);
		if(shader != null)
		{
			foreach(var duplicateMaterial in m_DuplicateMaterials.Values)
			{
				duplicateMaterial.shader = shader;
                duplicateMaterial.SetTexture("_RampTex", m_RampTex);
			}
		}
		else
		{
            Debug.LogError("Could not find shader named: " + COLOR_BALANCE_SHADER);
		}
	}
	#endregion
}
