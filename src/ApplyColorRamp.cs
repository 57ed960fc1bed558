using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.Rendering.ColorRamps;
using JalriZa.Extensions;

/// <summary>
/// Swaps the named renderers onto copies of their materials, then sets a colour ramp texture for
/// the current progression state.
/// </summary>
public class ApplyColorRamp : MonoBehaviour
{
	#region Variables
	private const string COLOR_BALANCE_SHADER = "TelraTia/Color Ramp Alpha";

	[SerializeField]
	protected Transform m_BaseTransform;
	[SerializeField]
	protected List<string> m_TransformNames = new List<string>();
	[SerializeField]
	protected List<Texture2D> m_ColorBalanceValues = new List<Texture2D>();

	/// <summary>
	/// Starts at -1 so the first Initialize call always applies, even for state 0.
	/// </summary>
	private int m_ProgressionState = -1;
	private Dictionary<Material, Material> m_DuplicateMaterials = new Dictionary<Material, Material>();
	#endregion

	#region Main Methods
	public void Initialize(int stateIndex)
	{
		if(m_ProgressionState == stateIndex)
		{
			return;
		}

		m_ProgressionState = stateIndex;
		// A state past the end of the ramp list is still recorded but changes nothing.
		if(m_ProgressionState >= m_ColorBalanceValues.Count)
		{
			return;
		}

		var transforms = new List<Transform>();
		foreach(var transformName in m_TransformNames)
		{
			TransformExtensions.FindAllTransformsContainingName(transformName, m_BaseTransform, ref transforms, false, false);
		}
		transforms.RemoveAll(transform => transform.GetComponent<Renderer>() == null);

		// GO through each transform name
		//	if in the dictionary, swap the sharedMaterial
		foreach(var transform in transforms)
		{
			var renderer = transform.GetComponentInChildren<Renderer>();
			// Each source material is copied only once, so renderers that share it keep sharing
			// the copy, and the original asset stays unchanged. A copy is also keyed to itself,
			// so a later call reuses it.
			if(!m_DuplicateMaterials.Keys.Contains(renderer.sharedMaterial))
			{
				Material copy = Instantiate(renderer.sharedMaterial);
				m_DuplicateMaterials.Add(renderer.sharedMaterial, copy);
				m_DuplicateMaterials.Add(copy, copy);
			}
			
			renderer.sharedMaterial = m_DuplicateMaterials[renderer.sharedMaterial];
		}

		var shader = Shader.Find(COLOR_BALANCE_SHADER);
		if(shader != null)
		{
			foreach(var duplicateMaterial in m_DuplicateMaterials.Values)
			{
				duplicateMaterial.shader = shader;
				duplicateMaterial.SetTexture("_RampTex", m_ColorBalanceValues[m_ProgressionState]);
			}
		}
	}

	/// <summary>
	/// Only changes the ramp on copies already made; the state must be a valid index into the ramp
	/// list, or this throws.
	/// </summary>
	public void ResetState(int state)
	{
		m_ProgressionState = state;
		foreach(var duplicateMaterial in m_DuplicateMaterials.Values)
		{
			duplicateMaterial.SetTexture("_RampTex", m_ColorBalanceValues[m_ProgressionState]);
		}
	}
	#endregion
}
