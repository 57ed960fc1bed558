/*
 * Makes brush-trail particles collide with scene objects tagged ParticleCollisionPlane. Initialize
 * collects them before the base initialization, and after the base loads the trail, each child
 * particle system with collision enabled gets every plane.
 */
using UnityEngine;

public class StableCharacterBrushTrail : CharacterBrushTrail
{
	private const string COLLISION_PLANE_TAG = "ParticleCollisionPlane";

	private GameObject[] m_ParticleCollisionPlanes = null;

	public override void Initialize(eCharacterId characterId, CharacterData characterData)
	{
		m_ParticleCollisionPlanes = GameObject.FindGameObjectsWithTag(COLLISION_PLANE_TAG);

		base.Initialize(characterId, characterData);
	}

	protected override void LoadBrushTrail()
	{
		base.LoadBrushTrail();

		if (m_ParticleCollisionPlanes != null && m_ParticleCollisionPlanes.Length > 0 && m_BrushTrail != null)
		{
			ParticleSystem[] particleSystems = m_BrushTrail.GetComponentsInChildren<ParticleSystem>();
			// The collision module is fetched per system; plane slot i follows the order
			// FindGameObjectsWithTag returned.
			ParticleSystem.CollisionModule collision = new ParticleSystem.CollisionModule();
			foreach (var ps in particleSystems)
			{
				collision = ps.collision;
				if (collision.enabled)
				{
					for (int i = 0; i < m_ParticleCollisionPlanes.Length; i++)
					{
						collision.SetPlane(i, m_ParticleCollisionPlanes[i].transform);
					}
				}
			}
		}
	}
}
