using UnityEngine;

/// <summary>
/// Petal group leaf, which only spins in place.
/// </summary>
public class PetalGroupLeaf : PetalLeaf
{
    /// <summary>
    /// Applies a random initial rotation.
    /// </summary>
    protected override void Awake()
    {
        // Unlike the base class, this does not call Initialize, so no initial position or target
        // is cached; the override does not use them.
        transform.eulerAngles += new Vector3(0f, Random.Range(-INITIAL_ROTATION_CHANGE_THRESHOLD, INITIAL_ROTATION_CHANGE_THRESHOLD), 0f);
    }

	/// <summary>
	/// Idles the update.
	/// </summary>
    public override void IdleUpdate()
    {
        // Only spins, at 300 degrees per second, and never moves.
        transform.eulerAngles += new Vector3(0f, ROTATION_SPEED * Time.deltaTime, 0f);
    }
}
