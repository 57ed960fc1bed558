using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the controllers that batch scenery: they keep units in use and a pool of released
/// ones, draw with one material, and limit a batch by unit count and by depth span.
/// </summary>
public abstract class BatchController<T> : MonoBehaviour where T : class
{
    protected List<T> m_InUse = new List<T>();
    protected Material m_SourceMaterial;
    protected BatchControllerDrawingLimit m_DrawingLimit;
    protected float m_BatchCountLimit = float.MaxValue;
    protected float m_BatchSizeLimit = float.MaxValue;

    private Stack<T> m_Pool = new Stack<T>();

    /// <summary>
    /// Name format of the controller's object, filled with the material's name.
    /// </summary>
    protected abstract string BatchName { get; }

    public virtual void Initialize(Material sourceMaterial, Transform parent, BatchControllerDrawingLimit drawingLimit)
    {
        m_SourceMaterial = sourceMaterial;
        m_DrawingLimit = drawingLimit;

        transform.SetParent(parent, false);
        gameObject.name = string.Format(BatchName, sourceMaterial != null ? sourceMaterial.name : string.Empty);
    }

    /// <summary>
    /// At most batchCountLimit units per batch, spanning at most batchSizeLimit in depth.
    /// </summary>
    public void SetBatchingLimits(float batchCountLimit, float batchSizeLimit)
    {
        m_BatchCountLimit = batchCountLimit;
        m_BatchSizeLimit = batchSizeLimit;
    }

    /// <summary>
    /// Adds a mesh at a position, once per transform; true when that completed a batch.
    /// </summary>
    public abstract bool AddToBatch(Mesh sourceMesh, Vector3 spawnPosition, Prop.sTransform[] propTransforms);

    /// <summary>
    /// Batches what was added since the last batch; true when something was batched.
    /// </summary>
    public abstract bool OnAddComplete();

    /// <summary>
    /// Runs every frame.
    /// </summary>
    public virtual void UpdateBatch()
    {
    }

    /// <summary>
    /// Releases what the rider has left behind the limit.
    /// </summary>
    public virtual void CheckBatchLimits(Transform repoolingLimit)
    {
    }

    /// <summary>
    /// Releases every unit in use into the pool.
    /// </summary>
    public virtual void Clean()
    {
        for (int i = 0; i < m_InUse.Count; i++)
        {
            CleanUnit(m_InUse[i]);
            m_Pool.Push(m_InUse[i]);
        }

        m_InUse.Clear();
    }

    public virtual void Destroy()
    {
        Clean();
        m_Pool.Clear();
        Destroy(gameObject);
    }

    protected abstract T CreateUnit();

    protected abstract void CleanUnit(T batchUnit);

    /// <summary>
    /// A pooled unit, or a new one, now in use.
    /// </summary>
    protected T FetchUnit()
    {
        T unit = m_Pool.Count > 0 ? m_Pool.Pop() : CreateUnit();
        m_InUse.Add(unit);
        return unit;
    }

    protected void ReleaseUnit(T unit)
    {
        if (m_InUse.Remove(unit))
        {
            CleanUnit(unit);
            m_Pool.Push(unit);
        }
    }
}
