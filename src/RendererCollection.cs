using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Swaps each renderer's materials for per-collection duplicates and tints those duplicates toward
/// a target colour or back to the originals' colours. Duplicates are keyed by original material, so
/// renderers that share a material also share one duplicate.
/// </summary>
public class RendererCollection : MonoBehaviour
{
    private const string IGNORED_RENDERER_TAG = "IgnoreRendererCollection";

    /// <summary>
    /// Determine whether the alpha value of the material's current color is preserved.
    /// </summary>
    [SerializeField] protected bool m_PreserveAlpha;

    /// <summary>
    /// Determine whether the RendererCollection starts with looking through the collection of the GameObject's children or its own collection.
    /// </summary>
    [SerializeField] protected bool m_IncludeChildren = true;

    /// <summary>
    /// Determine the percentage of the target color the materials will lerp towards, effectively control how far the materials will go towards the target color.
    /// </summary>
    [SerializeField, Range(0f, 1f)] protected float m_ColorChangeRatio = 1f;

    /// <summary>
    /// List of the renderers of the GameObject.
    /// </summary>
    protected List<Renderer> m_Renderers = new List<Renderer>();

    /// <summary>
    /// Mapping of the duplicates of the materials (mapping is one to one, key/value).
    /// </summary>
    protected Dictionary<Material, Material> m_DuplicateMaterials = new Dictionary<Material, Material>();

    /// <summary>
    /// Mapping of duplicated materials to it's corresponding original material's colors.
    /// </summary>
    protected Dictionary<Material, Color> m_OriginalMaterialColors = new Dictionary<Material, Color>();

    /// <summary>
    /// Temporary collection for new changes in this.renderer's material.
    /// </summary>
    protected Dictionary<Material, Color> m_FadeStartMaterialColors = new Dictionary<Material, Color>();

    /// <summary>
    /// Temporary local collection of material keys to clean up.
    /// </summary>
    private List<Material> m_MaterialKeysNoLongerInUse = new List<Material>();

    /// <summary>
    /// Read-only collection of the duplicated materials.
    /// </summary>
    private IList<Material> m_DuplicateMaterialValues = new List<Material>().AsReadOnly();

    protected bool m_HasNullMaterialInstance = false;

    /// <summary>
    /// Determine whether the RendereCollection is initialized.
    /// </summary>
    private bool m_IsInitialized = false;
    
    //////////////////////////////////////////
    // Properties
    //////////////////////////////////////////

    public bool IncludeChildren
    {
        get { return m_IncludeChildren; }
        set { m_IncludeChildren = value; }
    }

    /// <summary>
    /// Changing this variable is unsupported.
    /// </summary>
    /// <value>The renderers.</value>
    public List<Renderer> Renderers
    {
        get {
            // Lazily initializes and returns the live list, so callers see later refreshes.
            if (!this.m_IsInitialized)
            {
                this.Initialize();
            }
            return this.m_Renderers;
        }
    }

    protected IList<Material> DuplicateMaterials { get { return this.m_DuplicateMaterialValues;  } }

    //////////////////////////////////////////
    // MonoBehaviour Methods
    //////////////////////////////////////////

    void OnDestroy()
    {
        this.Clean();
    }

    //////////////////////////////////////////
    // Custom Methods
    //////////////////////////////////////////

    /// <summary>
    /// Initialize this.RendererCollection's properties and do things related to it.
    /// </summary>
    public virtual void Initialize()
    {
        if (!this.m_IsInitialized)
        {
            // The flag is set before UpdateMaterialsList, because that method reads Renderers,
            // which would otherwise re-enter Initialize.
            this.m_IsInitialized = true;
            UpdateMaterialsList();
        }
    }

    /// <summary>
    /// Clear this.RendererCollection's properties and do things related to it.
    /// </summary>
    public virtual void Clean()
    {
        this.m_OriginalMaterialColors.Clear();
        this.m_FadeStartMaterialColors.Clear();
        foreach(var material in this.m_DuplicateMaterials)
        {
            if (material.Value != null) { 
                Destroy(material.Value);
            }
        }
        this.m_DuplicateMaterials.Clear();
        this.OnMaterialCollectionModified();
    }

	public virtual void UpdateMaterialsList ()
    {
        this.GetRenderers();
        // Every existing duplicate starts out marked unused. Each key still found on a renderer is
        // unmarked below, and whatever remains is destroyed at the end.
        this.m_MaterialKeysNoLongerInUse.AddRange(this.m_DuplicateMaterials.Keys);
		Material[] sharedMaterials = null;
		Material sharedMaterial = null;
		Material mapKey = null;
		Material mapValue = null;
		Material newMaterial = null;

		for (int i = 0; i < this.Renderers.Count; i++)
		{
			if (this.Renderers [i] != null)
			{
				sharedMaterials = this.Renderers[i].sharedMaterials;
				for (int j = 0; j < sharedMaterials.Length; j++)
				{
					sharedMaterial = sharedMaterials[j];
					if (sharedMaterial != null)
					{
						mapKey = null;
						mapValue = null;
                        // Matches either an original (key) or a duplicate (value), since a
                        // renderer seen in an earlier pass already holds the duplicate.
                        foreach (var v in this.m_DuplicateMaterials)
                        {
                            if (v.Key == sharedMaterial)
                            {
                                mapKey = v.Key;
                                break;
                            }
                            else if (v.Value == sharedMaterial)
                            {
                                mapKey = v.Key;
                                mapValue = v.Value;
                                break;
                            }
                        }

						// No match creates a duplicate. A key match reuses the existing duplicate.
						// A value match means the slot already holds the duplicate, so it is left
						// as is.
						if (mapValue == null) {
							if (mapKey == null) {
								newMaterial = UnityEngine.Object.Instantiate<Material>(sharedMaterial);
								newMaterial.name = sharedMaterial.name + " (RendererCollection)";
                                this.m_DuplicateMaterials.Add(sharedMaterial, newMaterial);
                                // The original colour is keyed by the duplicate, which is what the
                                // lerp loops iterate.
                                this.m_OriginalMaterialColors.Add(this.m_DuplicateMaterials[sharedMaterial], sharedMaterial.color);
							} else {
                                this.m_MaterialKeysNoLongerInUse.Remove(mapKey);
							}
                            // Only reached when sharedMaterial is a key, so this index is always
                            // present.
                            sharedMaterials[j] = this.m_DuplicateMaterials[sharedMaterial];
						} else {
                            this.m_MaterialKeysNoLongerInUse.Remove(mapKey);
						}
					}
				}
				// sharedMaterials hands back a copy of the array, so the edited array must be
				// written back.
				this.Renderers[i].sharedMaterials = sharedMaterials;
			}
		}
        this.CleanUnusedDuplicates();
	}

    /// <summary>
    /// Snapshots the duplicates' current colours as the start of a fade. Lerps fall back to white
    /// for any material missing from the snapshot.
    /// </summary>
    public void InitializeFadeStartColors ()
    {
        this.m_FadeStartMaterialColors.Clear();
        foreach (Material material in this.DuplicateMaterials)
        {
            // A destroyed material compares equal to null. Removal is deferred to
            // CleanNullDuplicates after the loop.
            if (material == null)
            {
                this.m_HasNullMaterialInstance = true;
                continue;
            }
            this.m_FadeStartMaterialColors[material] = material.color;
        }
        CleanNullDuplicates();
    }

    /// <summary>
    /// Lerp towards the target color, and still uses the Original Color as base.
    /// </summary>
    /// <param name="color">Target Color.</param>
    public void LerpToTargetColor(Color color, float ratio)
    {
        Color newColor = Color.white;
        Color fullLerpedColor;
        foreach (Material material in this.DuplicateMaterials)
        {
            if (material == null)
            {
                this.m_HasNullMaterialInstance = true;
                continue;
            }
            // The target is the original colour moved m_ColorChangeRatio toward color, then the
            // start colour is moved ratio toward that. For original (1,0,0), target white and both
            // ratios 0.5, the target is (1,0.5,0.5) and the result is (1,0.25,0.25). Ratios
            // outside 0..1 overshoot.
            fullLerpedColor = Color.LerpUnclamped(m_OriginalMaterialColors[material], color, m_ColorChangeRatio);
            newColor = Color.LerpUnclamped((this.m_FadeStartMaterialColors.Keys.Contains(material) ? this.m_FadeStartMaterialColors[material] : Color.white), fullLerpedColor, ratio);
            if (this.m_PreserveAlpha)
            {
                // Keeps the material's current alpha, so only RGB follows the lerp.
                newColor.a = material.color.a;
            }
            material.color = newColor;
        }
        CleanNullDuplicates();
    }

    public void LerpToOriginalColor(float ratio)
    {
        Color newColor = Color.white;
        foreach (Material material in this.DuplicateMaterials)
        {
            if (material == null)
            {
                this.m_HasNullMaterialInstance = true;
                continue;
            }
            // A ratio of 1 restores the original colour exactly. A ratio of 0 restores the fade
            // start colour.
            newColor = Color.LerpUnclamped((this.m_FadeStartMaterialColors.Keys.Contains(material) ? this.m_FadeStartMaterialColors[material] : Color.white), this.m_OriginalMaterialColors[material],  ratio);
            if (this.m_PreserveAlpha)
            {
                newColor.a = material.color.a;
            }
            material.color = newColor;
        }
        CleanNullDuplicates();
    }

    /// <summary>
    /// Clean the changes in the renderers and collections towards a un-used material.
    /// </summary>
    /// <param name="key">Key.</param>
    protected virtual void CleanUnusedDuplicates(Material key)
    {
        // Receives the duplicate material, not the original key, because original colours are
        // keyed by duplicate.
        this.m_OriginalMaterialColors.Remove(key);
    }

    protected void CleanNullDuplicates()
    {
        if (this.m_HasNullMaterialInstance)
        {
            Debug.LogWarning(this.name + " is removing null materials from RendererCollection.");
            // The keys are copied first, because removing entries while enumerating Keys would
            // throw.
            var updatedDictionary = new List<Material>(this.m_DuplicateMaterials.Keys);

            foreach (Material material in updatedDictionary)
            {
                if (this.m_DuplicateMaterials[material] == null)
                {
                    this.m_DuplicateMaterials.Remove(material);
                }
            }
            this.OnMaterialCollectionModified();
        }
        this.m_HasNullMaterialInstance = false;
    }

    protected void OnMaterialCollectionModified()
    {
        // The loops iterate this snapshot, so it must be rebuilt after every dictionary change.
        this.m_DuplicateMaterialValues = new List<Material>(this.m_DuplicateMaterials.Values).AsReadOnly();
    }

    private void GetRenderers()
    {
        this.m_Renderers.Clear();
        // The true argument includes inactive children.
        this.m_Renderers.AddRange((this.m_IncludeChildren) ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>());

        // Only each renderer's first material is checked for a missing material or a missing
        // _Color property.
        this.m_Renderers.RemoveAll((Renderer renderer) => { return renderer.sharedMaterial == null || !renderer.sharedMaterial.HasProperty("_Color"); });

        this.m_Renderers.RemoveAll((Renderer renderer) => { return renderer.gameObject.CompareTag(RendererCollection.IGNORED_RENDERER_TAG); });
    }

    /// <summary>
    /// Clean the Duplicated materials and collections that's no longer in use.
    /// </summary>
    private void CleanUnusedDuplicates()
    {
        Material key = null;
        int listCount = this.m_MaterialKeysNoLongerInUse.Count;
        for (int materialIndex = 0; materialIndex < listCount; materialIndex++)
        {
            key = this.m_MaterialKeysNoLongerInUse[materialIndex];
            // The hook gets the duplicate before it is destroyed.
            this.CleanUnusedDuplicates(this.m_DuplicateMaterials[key]);
            Destroy(this.m_DuplicateMaterials[key]);
            this.m_DuplicateMaterials[key] = null;
            this.m_DuplicateMaterials.Remove(key);
        }
        this.m_MaterialKeysNoLongerInUse.Clear();
        this.OnMaterialCollectionModified();
    }
}
