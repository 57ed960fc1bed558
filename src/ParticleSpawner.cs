/*
 * Plays one shared particle system at a randomly chosen anchor, reparenting it there and resetting
 * its local position, rotation and scale, or at the world origin when the anchor list is empty.
 * The last chosen index is remembered so that, with two or more anchors, consecutive calls never
 * land on the same anchor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSpawner : MonoBehaviour {
    //////////////////////////////////////////
    // Variables
    //////////////////////////////////////////
    [SerializeField] protected ParticleSystem m_ParticleSystem = null;
    [SerializeField] protected List<Transform> m_SpawningAnchors = new List<Transform>();

    private int m_LastSpawnAnchorIndex = -1;

    public ParticleSystem ParticleSystem {
        get { return m_ParticleSystem; }
    }

    public void Spawn () {
        if (m_ParticleSystem != null) {
            if (m_SpawningAnchors.Count > 0) {
                int index = UnityEngine.Random.Range(0, m_SpawningAnchors.Count);

                // With three anchors, a repeat roll of 2 after a last pick of 2 becomes (2 + 1) %
                // 3 = 0; with a single anchor the index stays 0.
                if (index == m_LastSpawnAnchorIndex) {
                    index = (index + 1) % m_SpawningAnchors.Count;
                }

                m_LastSpawnAnchorIndex = index;
                Transform anchor = m_SpawningAnchors[index];
                m_ParticleSystem.transform.parent = anchor;
                m_ParticleSystem.transform.localPosition = Vector3.zero;
                m_ParticleSystem.transform.localEulerAngles = Vector3.zero;
                m_ParticleSystem.transform.localScale = Vector3.one;
            }
            else { //Otherwise, assume we want it centered at 0,0,0
                m_ParticleSystem.transform.position = Vector3.zero;
            }
            m_ParticleSystem.Play();
        }
    }
}
