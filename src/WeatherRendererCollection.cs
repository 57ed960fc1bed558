/*
 * Extends a renderer collection by fading two shader floats, _AdditiveRatio and
 * _DesaturationRatio, on its duplicate materials. UpdateMaterialsList records each material's
 * original values, and InitializeFadeStartAdditiveRatios takes a snapshot when a fade begins. The
 * two Lerp methods then blend from that snapshot toward a target or back to the originals.
 * Materials lacking either property are skipped; a null material sets m_HasNullMaterialInstance,
 * and CleanNullDuplicates then runs.
 */
using UnityEngine;
using System.Collections.Generic;

using TelraTia.Extensions;

public class WeatherRendererCollection : RendererCollection
{
	protected const string ADDITIVE_RATIO_PROPERTY = "_AdditiveRatio";
	protected const string DESATURATION_RATIO_PROPERTY = "_DesaturationRatio";

	[SerializeField]
	protected bool m_UseAdditiveColor;

	/// <summary>
	/// Filled in UpdateMaterialsList; LerpToOriginalAdditiveRatio reads it without a key check, so
	/// every material with both properties must already be recorded here.
	/// </summary>
	protected Dictionary<Material, ColorRatios> m_OriginalMaterialColorRatios = new Dictionary<Material, ColorRatios>();
	/// <summary>
	/// Snapshot taken at the start of a fade; a material missing from it fades from 0.
	/// </summary>
	protected Dictionary<Material, ColorRatios> m_FadeStartMaterialColorRatios = new Dictionary<Material, ColorRatios>();

	public bool UseAdditiveColor
	{
		get { return m_UseAdditiveColor; }
	}

	public override void Clean()
	{
		m_OriginalMaterialColorRatios.Clear();
		m_FadeStartMaterialColors.Clear();

		base.Clean();
	}

	public void InitializeFadeStartAdditiveRatios()
	{
		// Cleared first so materials gone since the last fade leave no old entries.
		m_FadeStartMaterialColorRatios.Clear();

		foreach (Material duplicateMaterial in DuplicateMaterials)
		{
			if (duplicateMaterial == null)
			{
				m_HasNullMaterialInstance = true;
				continue;
			}

			if (duplicateMaterial.HasProperty(ADDITIVE_RATIO_PROPERTY) && duplicateMaterial.HasProperty(DESATURATION_RATIO_PROPERTY))
			{
				m_FadeStartMaterialColorRatios.Add(duplicateMaterial, new ColorRatios(duplicateMaterial.GetFloat(ADDITIVE_RATIO_PROPERTY), duplicateMaterial.GetFloat(DESATURATION_RATIO_PROPERTY)));
			}
		}

		CleanNullDuplicates();
	}

	public override void UpdateMaterialsList()
	{
		base.UpdateMaterialsList();

		m_OriginalMaterialColorRatios.Clear();

		foreach (Material duplicateMaterial in DuplicateMaterials)
		{
			if (duplicateMaterial.HasProperty(ADDITIVE_RATIO_PROPERTY) && duplicateMaterial.HasProperty(DESATURATION_RATIO_PROPERTY))
			{
				m_OriginalMaterialColorRatios.Add(duplicateMaterial, new ColorRatios(duplicateMaterial.GetFloat(ADDITIVE_RATIO_PROPERTY), duplicateMaterial.GetFloat(DESATURATION_RATIO_PROPERTY)));
			}
		}
	}

	public void LerpToTargetAdditiveRatio(float additiveRatio, float desaturationRatio, float lerpRatio)
	{
		foreach (Material duplicateMaterial in DuplicateMaterials)
		{
			if (duplicateMaterial == null)
			{
				m_HasNullMaterialInstance = true;
				continue;
			}

			if (duplicateMaterial.HasProperty(ADDITIVE_RATIO_PROPERTY) && duplicateMaterial.HasProperty(DESATURATION_RATIO_PROPERTY))
			{
				// For example, a start of 0.2, a target of 0.8 and a lerpRatio of 0.5 give 0.2 +
				// (0.8 - 0.2) * 0.5 = 0.5; Mathf.Lerp clamps lerpRatio to 0..1.
				float newAdditiveRatio = Mathf.Lerp(m_FadeStartMaterialColorRatios.ContainsKey(duplicateMaterial) ? m_FadeStartMaterialColorRatios[duplicateMaterial].AdditiveRatio : 0f, additiveRatio, lerpRatio);
				float newDesaturationRatio = Mathf.Lerp(m_FadeStartMaterialColorRatios.ContainsKey(duplicateMaterial) ? m_FadeStartMaterialColorRatios[duplicateMaterial].DesaturationRatio : 0f, desaturationRatio, lerpRatio);
				duplicateMaterial.SetFloat(ADDITIVE_RATIO_PROPERTY, newAdditiveRatio);
				duplicateMaterial.SetFloat(DESATURATION_RATIO_PROPERTY, newDesaturationRatio);
			}
		}

		CleanNullDuplicates();
	}

	public void LerpToOriginalAdditiveRatio(float lerpRatio)
	{
		foreach (Material duplicateMaterial in DuplicateMaterials)
		{
			if (duplicateMaterial == null)
			{
				m_HasNullMaterialInstance = true;
				continue;
			}

			if (duplicateMaterial.HasProperty(ADDITIVE_RATIO_PROPERTY) && duplicateMaterial.HasProperty(DESATURATION_RATIO_PROPERTY))
			{
				// Same blend as the target fade, but the end point is the value recorded by
				// UpdateMaterialsList.
				float newAdditiveRatio = Mathf.Lerp(m_FadeStartMaterialColorRatios.ContainsKey(duplicateMaterial) ? m_FadeStartMaterialColorRatios[duplicateMaterial].AdditiveRatio : 0f, m_OriginalMaterialColorRatios[duplicateMaterial].AdditiveRatio, lerpRatio);
				float newDesaturationRatio = Mathf.Lerp(m_FadeStartMaterialColorRatios.ContainsKey(duplicateMaterial) ? m_FadeStartMaterialColorRatios[duplicateMaterial].DesaturationRatio : 0f, m_OriginalMaterialColorRatios[duplicateMaterial].DesaturationRatio, lerpRatio);
				duplicateMaterial.SetFloat(ADDITIVE_RATIO_PROPERTY, newAdditiveRatio);
				duplicateMaterial.SetFloat(DESATURATION_RATIO_PROPERTY, newDesaturationRatio);
			}
		}

		CleanNullDuplicates();
	}

	protected override void CleanUnusedDuplicates(Material key)
	{
		base.CleanUnusedDuplicates(key);

		// Removes the material from both ratio maps along with the base cleanup, so neither map
		// keeps entries for removed duplicates.
		m_OriginalMaterialColorRatios.Remove(key);
		m_FadeStartMaterialColorRatios.Remove(key);
	}

	public struct ColorRatios
	{
		public float AdditiveRatio;
		public float DesaturationRatio;

		public ColorRatios(float additiveRatio, float desaturationRatio)
		{
			AdditiveRatio = additiveRatio;
			DesaturationRatio = desaturationRatio;
		}
	}
}
