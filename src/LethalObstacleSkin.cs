/*
 * Per-biome look for a lethal obstacle, exposing its collision particles, hit sound, ember
 * settings and child components to the obstacle that uses it.
 */
using UnityEngine;

public class LethalObstacleSkin : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem m_OnCollisionSystem = null;

    [SerializeField]
    private AudioClip m_OnHitSFX = null;

	[Header("Hidden Embers")]
	[SerializeField]
	private bool m_GeneratesEmber = false;

    private MeshFilter[] m_MeshFilters = null;

    [SerializeField]
    private Vector3 m_EmberOffset = Vector3.zero;
    [SerializeField]
    private Vector3 m_PetalOffset = Vector3.zero;

    public ParticleSystem OnCollisionSystem 
	{ 
		get 
		{ 
			return m_OnCollisionSystem; 
		}
	}

    public AudioClip OnHitSFX
    {
        get { return m_OnHitSFX; }
    }

	public bool GeneratesEmber
	{
		get 
		{ 
			return m_GeneratesEmber; 
		}
	}

	public Vector3 EmberOffset
	{
		get 
		{ 
			return m_EmberOffset; 
		}
	}

    public Vector3 PetalOffset
    {
        get
        {
            return m_PetalOffset;
        }
    }

    public PathItemCollision PathItemCollision
    {
        get
        {
            // Searched on every access, not cached.
            return GetComponentInChildren<PathItemCollision>();
        }
    }

    public MeshFilter[] MeshFilters
    {
        get
        {
            // Cached on first access, so mesh filters added under the skin later are not included.
            if(m_MeshFilters == null)
            {
                m_MeshFilters = GetComponentsInChildren<MeshFilter>();
            }

            return m_MeshFilters;
        }
    }
}
