/*
 * Finds every WeatherRendererCollection in the scene and fades them together, either toward a
 * target colour and ratios or back to their originals. The Begin methods set the direction and
 * snapshot each collection's starting values. OnFadeUpdate then applies the ratio it is given, and
 * does nothing while the state is NONE.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeatherRendererController : MonoBehaviour
{
	public enum eFadeState
	{
		FADE_TO_ORIGINAL,
		FADE_TO_TARGET,
		NONE
	}

	private List<WeatherRendererCollection> m_RendererCollections = new List<WeatherRendererCollection>();

	private eFadeState m_State = eFadeState.NONE;

	private Color m_TargetColor;
	private float m_TargetAdditiveRatio;
	private float m_TargetDesaturationRatio;

	public void GatherMutableRenderers()
	{
		m_RendererCollections.Clear();
		// FindObjectsOfType returns only active objects, so collections that become active later
		// are missed until this runs again.
		m_RendererCollections.AddRange(FindObjectsOfType<WeatherRendererCollection>());

		m_RendererCollections.ForEach(collection => collection.Initialize());
	}

	public void Clean()
	{
		m_RendererCollections.ForEach(collection => collection.Clean());
	}

	public void BeginFadeToTargetColor(Color targetColor, float additiveRatio, float desaturationRatio)
	{
		m_TargetColor = targetColor;
		m_TargetAdditiveRatio = additiveRatio;
		m_TargetDesaturationRatio = desaturationRatio;

		m_State = eFadeState.FADE_TO_TARGET;

		InitializeFade();
	}

	public void BeginFadeToOriginalColor()
	{
		m_State = eFadeState.FADE_TO_ORIGINAL;

		InitializeFade();
	}

	public void OnFadeUpdate(float ratio)
	{
		foreach (var rendererCollection in m_RendererCollections)
		{
			switch (m_State)
			{
				case eFadeState.FADE_TO_TARGET:
					rendererCollection.LerpToTargetColor(m_TargetColor, ratio);

					// Only collections that opt in fade their additive and desaturation ratios.
					if (rendererCollection.UseAdditiveColor)
					{
						rendererCollection.LerpToTargetAdditiveRatio(m_TargetAdditiveRatio, m_TargetDesaturationRatio, ratio);
					}
					break;
				case eFadeState.FADE_TO_ORIGINAL:
					rendererCollection.LerpToOriginalColor(ratio);

					if (rendererCollection.UseAdditiveColor)
					{
						rendererCollection.LerpToOriginalAdditiveRatio(ratio);
					}
					break;
			}
		}
	}

	private void InitializeFade()
	{
		UpdateMaterials();

		foreach (var rendererCollection in m_RendererCollections)
		{
			rendererCollection.InitializeFadeStartColors();

			if (rendererCollection.UseAdditiveColor)
			{
				rendererCollection.InitializeFadeStartAdditiveRatios();
			}
		}
	}

	private void UpdateMaterials()
	{
		// Destroyed collections compare equal to null in Unity and are dropped before the material
		// lists refresh, so the snapshots match the current materials.
		m_RendererCollections.RemoveAll(x => x == null);
		m_RendererCollections.ForEach(collection => collection.UpdateMaterialsList());
	}
}
