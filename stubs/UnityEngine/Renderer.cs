// Stands in for UnityEngine.Renderer: keeps its materials and flags and reads them back (nothing is drawn).
// As in Unity, the first read of material/materials gives this renderer its own copies of the shared ones.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

		/// <summary>Shown while enabled on an active object (no camera culls here).</summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// A renderer that a scene would have held has one (blank) material.
		Material[] Shared()
		{
			if (m_Materials == null) m_Materials = new Material[] { new Material() };
			return m_Materials;
		}

		public Material sharedMaterial
		{
			get { Material[] m = Shared(); return m.Length > 0 ? m[0] : null; }
			set
			{
				Material[] m = Shared();
				if (m.Length == 0) m_Materials = new Material[] { value };
				else m[0] = value;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])Shared().Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Copies each material that is not yet this renderer's own.
		void Instance()
		{
			Material[] m = Shared();
			for (int i = 0; i < m.Length; i++)
			{
				if (m[i] == null || m[i].owner == this) continue;
				Material copy = new Material(m[i]);
				copy.name = m[i].name + " (Instance)";
				copy.owner = this;
				m[i] = copy;
			}
		}

		// A material given through material/materials is used as it is, as this renderer's own.
		void Own(Material m)
		{
			if (m != null && m.owner == null) m.owner = this;
		}

		public Material material
		{
			get { Instance(); Material[] m = Shared(); return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; Own(value); }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])Shared().Clone(); }
			set
			{
				sharedMaterials = value;
				foreach (Material m in Shared()) Own(m);
			}
		}

		/// <summary>The world box of the mesh it shows (a unit cube where it has none).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = this is SkinnedMeshRenderer ? ((SkinnedMeshRenderer)this).sharedMesh : filter != null ? filter.sharedMesh : null;
				Bounds local = mesh != null && mesh.vertexCount > 0 ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return PhysicsShape.Box(transform.TransformPoint(local.center), transform.rotation, Vector3.Scale(local.extents, transform.lossyScale)).bounds;
			}
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
