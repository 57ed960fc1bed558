/*
 * Keeps a list of distinct materials and pushes one overlay colour to each of them that exposes
 * _OverlayColor, skipping the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMeterTransitionner : MonoBehaviour
{
	private List<Material> m_SharedMats = new List<Material>();

	public void AddMaterial(Material mat)
	{
		if(!m_SharedMats.Contains(mat))
		{
			m_SharedMats.Add(mat);
		}
	}

	public void UpdateRenderers(Vector4 color)
	{
		foreach(Material mat in m_SharedMats)
		{
			if(mat.HasProperty("_OverlayColor"))
			{
				mat.SetColor("_OverlayColor", color);
			}
		}
	}
}
