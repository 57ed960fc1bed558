using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handles the colliders of a path item.
/// </summary>
public class PathItemCollision : MonoBehaviour
{
	//------------------------------------------------------------------------/
	// Fields
	//------------------------------------------------------------------------/
	[SerializeField]
	private PathItem m_PathItem;
	/// <summary>
	/// Filled only on the first Initialize and never refreshed, so colliders added later are not
	/// toggled.
	/// </summary>
	private List<Collider> m_Colliders;

	private bool m_IsInitialized = false;
	/// <summary>
	/// Reflects only the last EnableColliders call and starts true without reading the colliders'
	/// own state.
	/// </summary>
	private bool m_IsEnabled = true;

	//------------------------------------------------------------------------/
	// Properties
	//------------------------------------------------------------------------/
	/// <summary>
	/// Gets the path item.
	/// </summary>
	/// <value>The path item.</value>
	public PathItem PathItem
	{
		get
		{
			return m_PathItem;
		}
	}

	/// <summary>
	/// Determines whether this instance is enabled.
	/// </summary>
	/// <returns><c>true</c> if this instance is enable; otherwise, <c>false</c>.</returns>
	public bool IsEnabled
	{
		get
		{
			return m_IsEnabled;
		}
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	private void Awake()
	{
		Initialize();
	}

	public void SetPathItem(PathItem pathItem)
	{
		m_PathItem = pathItem;
	}

	/// <summary>
	/// Enables the colliders.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableColliders(bool enable)
	{
		// EnableColliders may be called before Awake, for example on an inactive object, so the
		// collider list is built here when needed.
		Initialize();
		foreach (Collider collider in m_Colliders)
		{
			collider.enabled = enable;
		}
		m_IsEnabled = enable;
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Initialize()
	{
		if (!m_IsInitialized)
		{
			// The tag is forced here so collision code can recognise path items by tag.
			gameObject.tag = PathItem.GAMEOBJECT_TAG;
			// Only colliders on this same GameObject are collected, not those on children.
			m_Colliders = new List<Collider>(GetComponents<Collider>());
			m_IsInitialized = true;
		}
	}
}
