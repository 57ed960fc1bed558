using System;
using System.Collections;
using System.Collections.Generic;

using TelraTia.Extensions;

using UnityEngine;

/// <summary>
/// Base class for gameplay obstacles with collectables
/// </summary>
public class PathItem : Subject
{
	//------------------------------------------------------------------------/
	// Constants
	//------------------------------------------------------------------------/
	// Public
	public const string GAMEOBJECT_TAG = "PathItem";
	/// <summary>
	/// Observer notification key sent by VerifyRepoolingLimit once the item has passed behind
	/// RepoolingLimit.
	/// </summary>
	public const string EVENT_TRIGGER_REPOOL = "RepoolPathItem";

	// Protected
	protected const float FADE_OUT_TIME = 0.1f;

	//------------------------------------------------------------------------/
	// Fields
	//------------------------------------------------------------------------/
	// Serialized
	[SerializeField]
	protected Transform m_Item;

	// Protected
	protected List<Renderer> m_Renderers = new List<Renderer>();
	/// <summary>
	/// Local pose of m_Item captured in Initialize. Reposition rebuilds from it so lane offsets and
	/// random variations never pile up across reuses.
	/// </summary>
	protected Vector3 m_OriginalPosition;
	protected Vector3 m_OriginalPositionWithOffset;
	protected Quaternion m_OriginalRotation;
	protected LocalTransformVariation m_LocalVariation;
	protected Dictionary<Renderer, Material> m_RendererMaterials = new Dictionary<Renderer, Material>();
	protected bool m_IsJumped = false;
	protected bool m_IsHit = false;
	protected eCharacterId m_CharacterId = eCharacterId.LILY;

	[SerializeField]
	protected PathItemCollision m_PathItemCollision;

	[SerializeField]
	protected float m_LeaningAngleModifier;

	[SerializeField]
	protected bool m_RemoveParticlesFromRendererList = true;

	// Private
	private StoppableCoroutine m_FadingCoroutine;

	//------------------------------------------------------------------------/
	// Properties
	//------------------------------------------------------------------------/
	// Public
	public static Transform RepoolingLimit { get; set; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="PathItem"/> can be cloned.
	/// </summary>
	/// <value><c>true</c> if can be cloned; otherwise, <c>false</c>.</value>
	public virtual bool CanBeCloned
	{
		get
		{
			return true;
		}
	}

	public Transform ItemTransform
	{
		get
		{
			return m_Item;
		}
	}

	/// <summary>
	/// Gets the original position with an offset value.
	/// </summary>
	/// <value>The original position with an offset value.</value>
	public Vector3 OriginalOffsetPosition
	{
		get
		{
			return m_OriginalPositionWithOffset;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is collider enabled.
	/// </summary>
	/// <value><c>true</c> if this instance is collider enabled; otherwise, <c>false</c>.</value>
	public bool IsColliderEnabled
	{
		get
		{
			if (m_PathItemCollision != null)
			{
				return m_PathItemCollision.IsEnabled;
			}
			return false;
		}
	}

	/// <summary>
	/// Gets the lane position on the X axis.
	/// </summary>
	/// <value>The lane.</value>
	public float LaneOffset
	{
		get
		{
			return m_Item.localPosition.x;
		}
	}

	//------------------------------------------------------------------------/
	// Properties
	//------------------------------------------------------------------------/
	// Protected
	protected virtual float FadeOutTime
	{
		get
		{
			return FADE_OUT_TIME;
		}
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Public
	/// <summary>
	/// Initialize the specified sourcePathItem.
	/// </summary>
	/// <param name="sourcePathItem">Source path item.</param>
	public virtual void Initialize(PathItem sourcePathItem)
	{
		if (sourcePathItem != null)
		{
			// Copies the source's un-randomized pose before Initialize captures it, so a clone
			// starts from the same baseline instead of the source's randomized one.
			m_Item.localPosition = sourcePathItem.m_OriginalPosition;
			m_Item.localRotation = sourcePathItem.m_OriginalRotation;
		}
		Initialize();
	}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public virtual void Initialize()
	{
		m_OriginalPosition = m_Item.localPosition;
		m_OriginalRotation = m_Item.localRotation;
		// The random variation is applied after the original pose is stored, so the stored pose
		// stays the un-randomized baseline.
		m_LocalVariation = GetComponent<LocalTransformVariation>();
		if (m_LocalVariation != null)
		{
			m_LocalVariation.ApplyRandomChanges(m_Item, true);
		}
		m_Renderers.Clear();
		// Inactive children are included so renderers that are hidden now still fade and reset
		// later.
		m_Renderers.AddRange(GetComponentsInChildren<Renderer>(true));
		if (m_RemoveParticlesFromRendererList)
		{
			RemoveParticlesFromRendererList();
		}
		m_IsJumped = false;
		m_IsHit = false;
	}

	/// <summary>
	/// Reposition the specified worldPosition and lookAt. No LaneOffset is considered
	/// </summary>
	/// <param name="worldPosition">World position.</param>
	/// <param name="lookAt">Look at.</param>
	public void Reposition(Vector3 worldPosition, Vector3 lookAt)
	{
		Reposition(worldPosition, lookAt, Vector3.zero);
	}

	/// <summary>
	/// Updates position and rotation/orientation considering the lane offset
	/// </summary>
	/// <param name="worldPosition">World position.</param>
	/// <param name="lookAt">Look at direction.</param>
	/// <param name="laneOffset">Lane offset.</param>
	public virtual void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
	{
		// Only the parent's height is added to worldPosition, so the result is not a full
		// parent-relative transform.
		this.transform.position = worldPosition + new Vector3(0.0f, this.transform.parent.position.y, 0.0f);
		float rad2deg = 180.0f / Mathf.PI;
		float x = 0.0f;
		float y = 0.0f;

		// Angles are computed only for directions pointing forward in +z. A backward or sideways
		// lookAt leaves the item unrotated.
		if (lookAt.z > 0f)
		{
			// Pitch in degrees, scaled by m_LeaningAngleModifier below. For example, lookAt (0, 1,
			// 1) gives 45 degrees, so a modifier of 0.5 tilts the item by -22.5.
			y = Mathf.Atan2(lookAt.y, lookAt.z) * rad2deg;
			x = Mathf.Atan2(lookAt.x, lookAt.z) * rad2deg;
		}

		this.transform.localEulerAngles = new Vector3(-y * m_LeaningAngleModifier, x, 0.0f);
		// The lane offset is applied to the stored baseline and not to the current position, so
		// repeated calls do not drift.
		m_Item.localPosition = m_OriginalPosition + laneOffset;
		m_OriginalPositionWithOffset = m_OriginalPosition + laneOffset;
		m_Item.localRotation = m_OriginalRotation;
		if (m_LocalVariation != null)
		{
			m_LocalVariation.ApplyRandomChanges(m_Item, true);
		}
		// Restores full alpha and turns the renderers back on after a fade that hid them.
		UpdateRenderers();
	}

	/// <summary>
	/// Starts fading the renderers. Default method.
	/// </summary>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	public void StartRendererFade(float delay = 0.0f, bool hide = true)
	{
		StartRendererFade(FadeOutTime, delay, hide);
	}

	/// <summary>
	/// Starts the renderer fade.
	/// </summary>
	/// <param name="fadeOutTime">Fade out time.</param>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	public void StartRendererFade(float fadeOutTime, float delay = 0.0f, bool hide = true)
	{
		// Stopping a fade restores the original shared materials first, so each fade starts from
		// the real materials and leaks no temporary copies.
		InterruptFading();

		// Start the fading
		if (m_Renderers != null)
		{
			m_FadingCoroutine = this.StartStoppableCoroutine(FadeRenderers(fadeOutTime, delay, hide), true);
		}
	}

	/// <summary>
	/// Called when the item is jumped over by a character.
	/// </summary>
	/// <param name="characterId">Character identifier.</param>
	public virtual void OnJumped(eCharacterId characterId)
	{
		m_CharacterId = characterId;
		m_IsJumped = true;
	}

	/// <summary>
	/// Called when object is hit by player.
	/// </summary>
	public virtual void OnHit(bool gameOver = false)
	{
		// The collider is turned off before fading so a fading item cannot be hit again.
		m_IsHit = true;
		EnableCollider(false);

		// Start game over fading
		StartRendererFade();
	}

	/// <summary>
	/// Enables the collider.
	/// </summary>
	public void EnableCollider(bool enable)
	{
		if (m_PathItemCollision != null)
		{
			m_PathItemCollision.EnableColliders(enable);
		}
	}

	/// <summary>
	/// Verify if point is in same world position as the repooling limit
	/// </summary>
	public void VerifyRepoolingLimit()
	{
		if (RepoolingLimit != null)
		{
			// Items are only repooled once they are behind the limit on world z. While the limit
			// is unset, nothing is ever repooled.
			if (transform.position.z < RepoolingLimit.position.z)
			{
				NotifyObservers(EVENT_TRIGGER_REPOOL);
			}
		}
	}

	public void ResetRenderer()
	{
		UpdateRenderers();
	}

	/// <summary>
	/// Ons the despawn events.
	/// </summary>
	public virtual void OnDespawnEvent()
	{
		m_IsJumped = false;
		m_IsHit = false;
		// A despawned item must not keep a running fade or its temporary materials.
		InterruptFading();
	}

	/// <summary>
	/// Clean item (delete all cached things and something else).
	/// </summary>
	public virtual void Clean()
	{

	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Protected
	/// <summary>
	/// Creates the temporary shared materials.
	/// </summary>
	protected void CreateTemporarySharedMaterials()
	{
		// Add throws if the map still holds entries. Callers must run ResetSharedMaterials between
		// fades, which InterruptFading and FadeRenderers do.
		for (int i = 0; i < m_Renderers.Count; i++)
		{
			// Store original material
			m_RendererMaterials.Add(m_Renderers[i], m_Renderers[i].sharedMaterial);

			// Create new temp material copy
			m_Renderers[i].sharedMaterial = (Material)Material.Instantiate(m_Renderers[i].sharedMaterial);
		}
	}

	/// <summary>
	/// Resets the shared materials.
	/// </summary>
	/// <param name="enableRenderer">If set to <c>true</c> enable renderer.</param>
	protected void ResetSharedMaterials(bool enableRenderer = true)
	{
		for (int i = 0; i < m_Renderers.Count; i++)
		{
			m_Renderers[i].enabled = enableRenderer;
			if (m_RendererMaterials.ContainsKey(m_Renderers[i]))
			{
				// Only the temporary copy made in CreateTemporarySharedMaterials is destroyed. The
				// stored original material is put back.
				Destroy(m_Renderers[i].sharedMaterial);
				m_Renderers[i].sharedMaterial = m_RendererMaterials[m_Renderers[i]];
			}
		}
		m_RendererMaterials.Clear();
	}

	/// <summary>
	/// Removes the particles from renderer list.
	/// </summary>
	protected virtual void RemoveParticlesFromRendererList()
	{
		RemoveParticlesFromRendererList(GetComponentsInChildren<ParticleSystem>());
	}

	/// <summary>
	/// Removes the particles from renderer list.
	/// </summary>
	/// <param name="particleSystems">Particle systems.</param>
	protected void RemoveParticlesFromRendererList(ParticleSystem[] particleSystems)
	{
		Renderer renderer = null;

		foreach (ParticleSystem particle in particleSystems)
		{
			renderer = particle.GetComponent<Renderer>();
			if (renderer != null)
			{
				// Particle renderers are dropped from the list so fades and alpha changes leave
				// their materials alone.
				if (m_Renderers.Contains(renderer))
				{
					m_Renderers.Remove(renderer);
				}
			}
		}
	}

	/// <summary>
	/// Interrupts the any active fading.
	/// </summary>
	protected void InterruptFading()
	{
		if (m_FadingCoroutine != null)
		{
			m_FadingCoroutine.Stop();
			m_FadingCoroutine = null;
			ResetSharedMaterials();
		}
	}

	/// <summary>
	/// Fades the renderers.
	/// </summary>
	/// <returns>The renderers.</returns>
	/// <param name="fadeTime">Fade time.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	protected IEnumerator FadeRenderers(float fadeTime, float delay, bool hide)
	{
		// Fading works on per-item material copies, because changing a shared material directly
		// would fade every object that uses it.
		CreateTemporarySharedMaterials();

		if (!hide)
		{
			UpdateRenderers(0f);
		}

		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		// Guards against dividing by zero. A fade time of 0 finishes after one frame at the
		// starting alpha.
		fadeTime = Mathf.Max(Mathf.Epsilon, fadeTime);
		float t = 0f;
		while (t < 1f)
		{
			// Hiding goes from alpha 1 to 0 and showing goes from 0 to 1. For example, with
			// fadeTime 0.1 at 60 fps, t grows by about 0.167 per frame, so the fade lasts about 6
			// frames.
			UpdateRenderers(Mathf.Clamp01(hide ? 1f - t : t));
			yield return null;
			t += Time.deltaTime / fadeTime;
		}
		// When hiding, the renderers end up disabled with their original materials, so the item
		// stays invisible until UpdateRenderers turns them back on.
		ResetSharedMaterials(!hide);
		m_FadingCoroutine = null;
	}

	/// <summary>
	/// Updates the renderers alpha value.
	/// </summary>
	/// <param name="alpha">Alpha value.</param>
	/// <param name="enabled">If set to <c>true</c> enable the renderers.</param>
	void UpdateRenderers(float alpha = 1f, bool enabled = true)
	{
		foreach (Renderer renderer in m_Renderers)
		{
			if (renderer == null || renderer.sharedMaterial == null)
			{
				continue;
			}

			// Materials without _Color keep their alpha, but their renderers are enabled too.
			renderer.enabled = enabled;
			if (renderer.sharedMaterial.HasProperty("_Color"))
			{
				Color color = renderer.sharedMaterial.color;
				color.a = alpha;

				renderer.sharedMaterial.SetColor("_Color", color);
			}
		}
	}
}
