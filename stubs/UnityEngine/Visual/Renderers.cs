// Stand-in for Unity's renderers (the engine is not rebuilt): material slots and world bounds; drawing is inert.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // The instance that `material` made for a renderer, keyed by the renderer itself so that a
        // MemberwiseClone made by Instantiate does not inherit it.
        private static readonly ConditionalWeakTable<Renderer, Material[]> m_OwnMaterials = new ConditionalWeakTable<Renderer, Material[]>();

        private Material[] m_Materials;
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // A renderer made in place of scene content gets one blank material, as its prefab would have.
        private Material[] Slots
        {
            get
            {
                if (m_Materials == null)
                {
                    m_Materials = new Material[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                }
                return m_Materials;
            }
        }

        public Material sharedMaterial
        {
            get { Material[] slots = Slots; return slots.Length > 0 ? slots[0] : null; }
            set
            {
                Material[] slots = Slots.Length > 0 ? (Material[])Slots.Clone() : new Material[1];
                slots[0] = value;
                m_Materials = slots;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Reading `material` gives this renderer its own copy of the shared material (once), as Unity does.
        public Material material
        {
            get { Material[] slots = OwnSlots(1); return slots.Length > 0 ? slots[0] : null; }
            set
            {
                sharedMaterial = value;
                Material[] own;
                m_OwnMaterials.TryGetValue(this, out own);
                Material[] owned = new Material[m_Materials.Length];
                for (int i = 1; own != null && i < own.Length && i < owned.Length; i++) owned[i] = own[i];
                owned[0] = value;
                m_OwnMaterials.AddOrUpdate(this, owned);
            }
        }

        // Replaces the first `count` shared slots by copies owned by this renderer, unless they already are.
        private Material[] OwnSlots(int count)
        {
            Material[] own;
            m_OwnMaterials.TryGetValue(this, out own);
            Material[] slots = (Material[])Slots.Clone();
            Material[] owned = new Material[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                Material shared = slots[i];
                bool mine = own != null && i < own.Length && ReferenceEquals(own[i], shared);
                if (!mine && i < count && !ReferenceEquals(shared, null))
                {
                    Material copy = new Material(shared);
                    copy.name = shared.name + " (Instance)";
                    slots[i] = copy;
                    mine = true;
                }
                owned[i] = mine ? slots[i] : null;
            }
            m_Materials = slots;
            m_OwnMaterials.AddOrUpdate(this, owned);
            return slots;
        }

        // World axis-aligned box of the local bounds (mesh bounds, else a unit cube) through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 c = local.center;
                Vector3 e = local.extents;
                Transform t = transform;
                Vector3 min = Vector3.zero;
                Vector3 max = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? c.x - e.x : c.x + e.x, (i & 2) == 0 ? c.y - e.y : c.y + e.y, (i & 4) == 0 ? c.z - e.z : c.z + e.z);
                    Vector3 p = t.TransformPoint(corner);
                    if (i == 0)
                    {
                        min = p;
                        max = p;
                    }
                    else
                    {
                        min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                        max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                    }
                }
                Bounds b = new Bounds();
                b.center = (min + max) * 0.5f;
                b.size = max - min;
                return b;
            }
        }

        internal virtual Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return filter.sharedMesh.bounds;
            }
            return UnitBounds();
        }

        internal static Bounds UnitBounds()
        {
            Bounds b = new Bounds();
            b.center = Vector3.zero;
            b.size = Vector3.one;
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }

        internal override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get; set; }
    }
}
