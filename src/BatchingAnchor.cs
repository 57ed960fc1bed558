using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Batches one kind of prop along the ride in successive prop batches: a batch is filled until it
/// reaches its limits, then shown (fading in up to the drawing distance) and a new one is started;
/// batches the rider has left behind go back to the pool.
/// </summary>
public class BatchingAnchor : BatchController<PropBatchController>
{
    private const string BATCH_NAME = "{0}_BatchingAnchor";

    private PropBatchController m_FillingBatch;
    private List<PropBatchController> m_Batches = new List<PropBatchController>();

    protected override string BatchName
    {
        get { return BATCH_NAME; }
    }

    public override bool AddToBatch(Mesh sourceMesh, Vector3 spawnPosition, Prop.sTransform[] propTransforms)
    {
        // A prop the terrain's steepness rejected comes without transforms and is left out.
        if (propTransforms == null)
        {
            return false;
        }

        if (m_FillingBatch == null)
        {
            m_FillingBatch = FetchUnit();
        }

        if (m_FillingBatch.AddToBatch(sourceMesh, spawnPosition, propTransforms))
        {
            ShowFilledBatch();
            return true;
        }

        return false;
    }

    public override bool OnAddComplete()
    {
        if (m_FillingBatch != null && m_FillingBatch.OnAddComplete())
        {
            ShowFilledBatch();
            return true;
        }

        return false;
    }

    public override void UpdateBatch()
    {
        for (int i = 0; i < m_InUse.Count; i++)
        {
            if (m_InUse[i].IsFading)
            {
                m_InUse[i].UpdateFading();
            }
        }
    }

    public override void CheckBatchLimits(Transform repoolingLimit)
    {
        if (repoolingLimit == null)
        {
            return;
        }

        for (int i = m_InUse.Count - 1; i >= 0; i--)
        {
            PropBatchController batch = m_InUse[i];

            if (batch != m_FillingBatch && batch.LastPropDepth < repoolingLimit.position.z)
            {
                ReleaseUnit(batch);
            }
        }
    }

    public override void Clean()
    {
        m_FillingBatch = null;

        base.Clean();
    }

    public override void Destroy()
    {
        base.Destroy();

        for (int i = 0; i < m_Batches.Count; i++)
        {
            m_Batches[i].Destroy();
        }

        m_Batches.Clear();
    }

    protected override PropBatchController CreateUnit()
    {
        PropBatchController batch = new GameObject().AddComponent<PropBatchController>();
        batch.Initialize(m_SourceMaterial, transform, m_DrawingLimit);
        batch.SetBatchingLimits(m_BatchCountLimit, m_BatchSizeLimit);
        // Hidden until it is filled.
        batch.gameObject.SetActive(false);
        m_Batches.Add(batch);
        return batch;
    }

    protected override void CleanUnit(PropBatchController batchUnit)
    {
        batchUnit.Clean();
        batchUnit.gameObject.SetActive(false);
    }

    private void ShowFilledBatch()
    {
        if (m_DrawingLimit.IsEnabled)
        {
            m_FillingBatch.StartFadingIn(m_DrawingLimit.Distance);
        }
        else
        {
            m_FillingBatch.gameObject.SetActive(true);
        }

        m_FillingBatch = null;
    }
}
