/*
 * Binds the generic materials manager to this scenery's batching types.
 */
using UnityEngine;

public class SceneryMaterialsManager : BaseSceneryMaterialsManager<BatchingAnchor, PropBatchController>
{
}
