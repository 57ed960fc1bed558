/*
 * On Awake, turns the object's local rotation by 180 degrees on each axis whose inspector toggle
 * is set. Each axis is rolled independently with even odds.
 */
using UnityEngine;

public class PathItemMesh : MonoBehaviour
{
    // CONSTANTS /////////////////////////////////////////////////////////////
    private const float MIRROR_CHANCE = 0.5f;
    private const float HALF_ROTATION = 180.0f;

    // INSPECTOR FIELDS //////////////////////////////////////////////////////
    [Header("Triggers for randomizing direction")]
    [SerializeField]
    private bool m_Randomize_X;

    [SerializeField]
    private bool m_Randomize_Y;

    [SerializeField]
    private bool m_Randomize_Z;

    //////////////////////////////////////////////////////////////////////////
    // UNITY EVENTS //////////////////////////////////////////////////////////

    private void Awake()
    {
        // Starts from the current local euler angles, so the flip adds to the prefab's own
        // rotation; it runs once per instance.
        transform.localRotation = Quaternion.Euler(GetScaleModifiers(transform.localEulerAngles));
    }

    //////////////////////////////////////////////////////////////////////////
    // PROTECTED METHODS /////////////////////////////////////////////////////

    protected Vector3 GetScaleModifiers(Vector3 originalRotation)
    {
        float x = originalRotation.x;
        float y = originalRotation.y;
        float z = originalRotation.z;

        // For example, with only Y toggled and a passing roll, (0, 90, 0) becomes (0, 270, 0).
        if (m_Randomize_X == true && RandomOffset())
        {
            x += HALF_ROTATION;
        }
        if (m_Randomize_Y == true && RandomOffset())
        {
            y += HALF_ROTATION;
        }
        if (m_Randomize_Z == true && RandomOffset())
        {
            z += HALF_ROTATION;
        }

        Vector3 newRotation = new Vector3(x, y, z);

        return newRotation; // Mirrored
    }

    //////////////////////////////////////////////////////////////////////////
    // PRIVATE METHODS ///////////////////////////////////////////////////////

    private static bool RandomOffset()
    {
        // Random.value lies in [0, 1], so comparing it with 0.5 passes about half the time.
        return Random.value >= MIRROR_CHANCE;
    }
}
