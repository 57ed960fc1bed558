using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is inside of a GameObject that keeps all of the containers for this specific
/// item GameObject. That means that we are able to make it's text bigger or smaller and change
/// informations such as a checkmark or ember cost inside of an item container.
/// </summary>
public class StableItem : MonoBehaviour
{
	/// <summary>
	/// This component controls the Ember Amount GameObject.
	/// </summary>
	[SerializeField]
	protected GameObject m_EmberAmount = null;

	/// <summary>
	/// The check mark is the image that describes that an object is selected (wore by a character).
	/// </summary>
	[SerializeField]
	protected GameObject m_CheckMark = null;

	/// <summary>
	/// This is the part of the item that it pertinent to the initial drag.
	/// For example: dragging drops the ember amount, check mark and background. In
	/// these cases, we need to make them invisible or inactive.
	/// </summary>
	[SerializeField]
	protected GameObject m_NonDraggedItems = null;

	/// <summary>
	/// Sprite related to the item of the thumbnail (tray view). It is also the item of the item
	/// pane we will instantiate for view.
	/// </summary>
	[SerializeField]
	protected GameObject m_Item = null;

	/// <summary>
	/// Assigns the GameObject that describes the scaled items. For example: currently, ember amount or text inside
	/// are scaled.
	/// </summary>
	[SerializeField]
	protected GameObject m_ScaledItems = null;

	#region DRAGGING
	/// <summary>
	/// Any renderers that are inside the item container that we want it to encapsulate for proper resizing of the container
	/// for dragging.
	/// </summary>
	[SerializeField]
	protected Renderer[] m_ItemRenderers = null;


	/// <summary>
	/// Configurable in Inspector: the collider for this item so that we can resize it to the bounds of the item
	/// container.
	/// </summary>
	[SerializeField]
	protected BoxCollider2D m_Collider = null;
	#endregion

	#region SCALE VALUES
	/// <summary>
	/// We allow for the scaled items to be changed, individually or all at once.
	/// They text items are  bounded and they should not be scaled in any way.
	/// </summary>
	private BoundedText[] m_EmberCosts;
	#endregion

	#region PARTICLES
	/// <summary>
	/// Particles triggered after unlocked.
	/// </summary>
	[SerializeField]
	[Header("Reveal Sequence")]
	protected ParticleSystem m_Particles = null;

	/// <summary>
	/// These values are used on the inspector to set up the drag animation.
	/// </summary>
	protected float m_SelectedAlpha = 0.5f;
	/// <summary>
	/// The drag offset is not read anywhere in this class.
	/// </summary>
	[SerializeField]
	protected Vector3 m_DragPositionOffset = Vector3.zero;
	[SerializeField]
	protected Vector3 m_DragScaleIphone = new Vector3(1.3f, 1.3f, 1.0f);

	/// <summary>
	/// These fields gets configured in the inspector to produce the unlock sequence.
	/// </summary>
	[SerializeField]
	protected float m_ScaleDuration = 0.4f;
	[SerializeField]
	protected Vector3 m_ScaleAmount = new Vector3(1.2f, 1.2f, 1.0f);

	/// <summary>
	/// Sprites that exist on the Item container itself (not inside the item container). Item container does not exist anymore
	/// and because of limitation, we need to manually set them.
	/// </summary>
	[SerializeField]
	[Header("Sprite List")]
	protected List<LandanoSprite> m_ItemSprites = new List<LandanoSprite>();
	/// <summary>
	/// Cache for ChangeContainerAlpha, filled the first time it is needed or by FillSpriteList.
	/// </summary>
	private List<LandanoSprite> m_Sprites = new List<LandanoSprite>();
	#endregion

	#region GETTERS/SETTERS
	/// <summary>
	/// Get the item gameobject.
	/// </summary>
	public GameObject Item
	{
		get
		{
			return m_Item;
		}
	}

	/// <summary>
	/// Get the sprites here so other classes can point directly to the item really easily.
	/// </summary>
	public List<LandanoSprite> ItemSprites
	{
		get
		{
			return m_ItemSprites;
		}
	}
	#endregion

	#region IMPLEMENTABLE FUNCTION
	/// <summary>
	/// Update the ember amount for the item. It can be anything and if it is ZERO, it also
	/// updates the container.
	/// </summary>
	/// <param name="isPurchased">Whether or not the item is purchased (it cannot be a negative amount).</param>
	public void SetEmberAmount(bool isPurchased = true, float amount = 0)
	{
		// Purchased items show neither price nor check mark; the check mark is also hidden when a
		// price is shown, so a price and a selection are never displayed together.
		if (isPurchased)
		{
			m_EmberAmount.SetActive(false);
			m_CheckMark.SetActive(false);
		}
		else
		{
			// The bounded texts are found once, including inactive children, and cached; a null
			// result is never expected, and an empty array uses the fallback below.
			if (m_EmberCosts == null)
			{
				m_EmberCosts = m_EmberAmount.GetComponentsInChildren<BoundedText>(true);
			}
			
			if (m_EmberCosts.Length > 0)
			{
				for (int i = 0; i < m_EmberCosts.Length; i++)
				{
					// A float amount such as 25 is shown as "25"; fractional values would show
					// their decimals.
					m_EmberCosts[i].UpdateText(amount.ToString());
				}
			}
			else
			{
				Debug.LogWarning("Not using bounded texts!");
				var spriteGameObject = m_EmberAmount.GetComponentInChildren<LandanoSprite>();
				var number = m_EmberAmount.GetComponentInChildren<TextMesh>();

				if (spriteGameObject != null && number != null)
				{
					number.text = amount.ToString();
					Bounds textBounds = number.GetComponent<Renderer>().bounds;
					float placementTextCost = textBounds.min.x;
					
					// Places the ember sprite 15 world units left of the text's left edge, e.g.
					// text starting at x=100 puts the sprite at x=85, so it follows the width of
					// the number.
					spriteGameObject.gameObject.transform.position = new Vector3(placementTextCost - 15, spriteGameObject.gameObject.transform.position.y, spriteGameObject.gameObject.transform.position.z);
				}				
			}

			m_EmberAmount.SetActive(true);
			m_CheckMark.SetActive(false);
		}
	}

	/// <summary>
	/// This method is going to be overriden by any child that needs the sequence to behave slightly different.
	/// </summary>
	public virtual void UnlockSequence()
	{
		ChangeContainerAlpha(1);
		SetEmberAmount(true,0);
	}

	/// <summary>
	/// When the item is being dragged, the appearance of the item changes. 
	/// </summary>
	public void ItemDragged()
	{
		m_NonDraggedItems.SetActive(false);

		// Only screens wider than 1.6 to 1 get the larger drag scale, e.g. 1136 by 640 is about
		// 1.78 and scales up, while 1024 by 768 is 1.33 and does not.
		if (((float)Screen.width / (float)Screen.height) > 1.6f) //iphone resolution is 1.6, ipad is 1.33
		{
			gameObject.transform.localScale = m_DragScaleIphone;
		}

		ChangeContainerAlpha(1);
	}

	/// <summary>
	/// When the item is being dragged, the collider needs to be moved immediately to the center.
	/// </summary>
	public virtual void ResizeColliderForSelection()
	{
		if (m_Collider != null)
		{
			m_Collider.enabled = true;

			// The collider is turned on before resizing because ResizeCollider does nothing for a
			// disabled collider.
			ResizeCollider(m_Collider, m_ItemRenderers);
		}
	}

	/// <summary>
	/// Move the item for touch item selection.
	/// </summary>
	public void MoveItemForSelection(ItemContainer item)
	{
		if (m_Collider != null && m_Item != null)
		{
			// The sprite is moved back to the item origin, and then the whole item is moved to the
			// touch point; z stays as it is to keep the draw depth.
			m_Item.gameObject.transform.localPosition = Vector3.zero;
			transform.position = new Vector3(item.CurrentTouchedPosition.x, item.CurrentTouchedPosition.y, transform.position.z);
		}
	}

	/// <summary>
	/// Called to show that this item is selected and owned by the user.
	/// </summary>
	public virtual void ItemSelectedPurchased()
	{
		ChangeContainerAlpha(m_SelectedAlpha);
		m_CheckMark.SetActive(true);

		// Selecting stops any unlock particles that are still playing.
		if (m_Particles != null && m_Particles.isPlaying)
		{
			m_Particles.Stop();
		}
	}
	
	/// <summary>
	/// Called to show that this item is not selected but it has been purchased.
	/// </summary>
	public virtual void ItemSelectedNotPurchased()
	{
		ChangeContainerAlpha(m_SelectedAlpha);
	}

	/// <summary>
	/// Each item container responds to the unselection by resizing and changing the check mark visibility.
	/// </summary>
	public virtual void UnSelectItem()
	{
		ChangeContainerAlpha(1);

		m_CheckMark.SetActive(false);

		// Unselecting also undoes any press or drag scale.
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Refills the list of sprites contained in this item.
	/// </summary>
	public void FillSpriteList()
	{
		m_Sprites.Clear();
		// Call this after the sprite children change; ChangeContainerAlpha only rebuilds the cache
		// when it is empty.
		m_Sprites.AddRange(gameObject.GetComponentsInChildren<LandanoSprite>());
	}
	
	/// <summary>
	/// This item container controls the children so it cannot be a child control.
	/// </summary>
	/// <param name="alpha">New alpha for all sprites contained.</param>
	public virtual void ChangeContainerAlpha(float alpha)
	{
		// The cache is filled once and never refreshed here, so sprites added later keep their old
		// alpha.
		if (m_Sprites.Count == 0)
		{
			m_Sprites.AddRange(gameObject.GetComponentsInChildren<LandanoSprite>());
		}

		for (int i = 0; i < m_Sprites.Count; ++i)
		{
			m_Sprites[i].Alpha = alpha;
		}
	}

	/// <summary>
	/// For a tray item to move around the players input, having a box collider attached to it is
	/// enough to assure that all input and touch controls will be the same. The collider needs to have
	/// the exact same size as the sprite renderer that is shown on the screen.
	/// 
	/// This code changes the collider to be the same bounds size as the sprite that is shown to the user on the screen.
	/// </summary>
	public static void ResizeCollider(Collider2D collider, Renderer[] renderersToEncaspulate, Vector3 minBounds = new Vector3(), Vector4 boundEdgesBuffer = new Vector4())
	{
		//Changing the  collider to match the bounds of the item after it was dragged
		if (collider != null && collider.enabled)
		{
			// If every renderer is a particle renderer or the array is empty, the collider's own
			// bounds are used.
			Bounds newBounds = collider.bounds;
			bool firstRenderer = true;

			foreach (Renderer renderer in renderersToEncaspulate)
			{
				// Particle renderers are left out, so effects do not stretch the touch area.
				if (!(renderer is ParticleSystemRenderer))
				{
					if (firstRenderer)
					{
						firstRenderer = false;
						newBounds = renderer.bounds;
					}
					else
					{
						newBounds.Encapsulate(renderer.bounds);
					}
				}
			}
	
			Vector3 cc = Vector3.zero;

			// Width becomes size plus the left (x) and right (y) buffers, and height size plus the
			// top (z) and bottom (w) buffers, each kept at least at minBounds; e.g. width 2 with
			// buffers 0.4 and 0 gives 2.4.
			cc.x = Mathf.Max(minBounds.x, newBounds.size.x + boundEdgesBuffer.x + boundEdgesBuffer.y);
			cc.y = Mathf.Max(minBounds.y, newBounds.size.y + boundEdgesBuffer.z + boundEdgesBuffer.w);
			cc.z = Mathf.Max(minBounds.z, newBounds.size.z);
			newBounds.size = cc;

			Vector3 dd = newBounds.center;
			// The center moves toward the larger buffer by half the difference, e.g. a left buffer
			// of 0.4 moves it 0.2 left, so each side grows by its own buffer.
			dd.x += -boundEdgesBuffer.x / 2 + boundEdgesBuffer.y / 2;
			dd.y += boundEdgesBuffer.z / 2 - boundEdgesBuffer.w / 2;
			newBounds.center = dd;

			ResizeColliderTo(collider, newBounds, Vector3.zero);
		}
	}

	/// <summary>
	/// The bounds is dependant on the screen and it scales. The collider in this class' length and width values
	/// does not scale, so we do the math here.
	/// </summary>
	/// <param name="collider"></param>
	/// <param name="bounds"></param>
	public static void ResizeColliderTo(Collider2D collider, Bounds bounds, Vector2 positionOffset)
	{
		if (collider != null)
		{
			// World values are divided by the lossy scale so the collider's local offset and size
			// match them; a zero scale on an axis would divide by zero.
			Vector2 newOffset = new Vector2((bounds.center.x - collider.transform.position.x) / collider.transform.lossyScale.x,
				(bounds.center.y - collider.transform.position.y) / collider.transform.lossyScale.y);

			Vector2 newSize = new Vector2(bounds.size.x / collider.transform.lossyScale.x, bounds.size.y / collider.transform.lossyScale.y);

			if (collider is BoxCollider2D)
			{
				BoxCollider2D boxCollider = collider as BoxCollider2D;
				boxCollider.offset = newOffset + positionOffset;
				boxCollider.size = newSize;
			}
			else
			{
				Debug.LogWarning("TouchableItem: Can't resize anything else than a BoxCollider2D");
			}
		}
	}
	#endregion

	/// <summary>
	/// Scales up the non dragged item depending on amount and duration set on the
	/// inspector. We overwrote this method one time on the other script, so it needed to be
	/// protected or public. But I believe it would never be shown again, so it is protected.
	/// </summary>
	protected void UnlockScaleUp()
	{
		Hashtable scaleHash = new Hashtable();
		scaleHash.Add("scale", m_ScaleAmount);
		scaleHash.Add("time", m_ScaleDuration);
		scaleHash.Add("easetype", iTween.EaseType.easeInOutQuad);
		// iTween calls UnlockScaleDown by name on this object when the scale up ends, so renaming
		// that method would break the sequence.
		scaleHash.Add("oncomplete", "UnlockScaleDown");
		scaleHash.Add("oncompletetarget", this.gameObject);
		// Without a scaled-items object the whole item is scaled.
		iTween.ScaleTo(m_ScaledItems == null ? gameObject : m_ScaledItems, scaleHash);

		if (m_Particles != null)
		{
			m_Particles.Play();
		}
	}

	/// <summary>
	/// Scales down the unlocked item to its original value.
	/// </summary>
	protected void UnlockScaleDown()
	{
		Hashtable scaleHash = new Hashtable();
		// Always returns to unit scale, whatever the scale was before the sequence.
		scaleHash.Add("scale", Vector3.one);
		scaleHash.Add("time", m_ScaleDuration);
		scaleHash.Add("easetype", iTween.EaseType.easeInOutQuad);
		iTween.ScaleTo(m_ScaledItems == null ? gameObject : m_ScaledItems, scaleHash);
	}
}
