// Stands in for UnityEngine.Renderer: keeps its materials and flags and reads them back (nothing is drawn).
// As in Unity, the first read of material/materials gives this renderer its own copies of the shared ones.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials;
		bool m_Instanced;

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
				m_Instanced = false;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])Shared().Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			Material[] m = Shared();
			for (int i = 0; i < m.Length; i++)
			{
				if (m[i] == null) continue;
				Material copy = new Material(m[i]);
				copy.name = m[i].name + " (Instance)";
				m[i] = copy;
			}
			m_Instanced = true;
		}

		public Material material
		{
			get { Instance(); Material[] m = Shared(); return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])Shared().Clone(); }
			set { sharedMaterials = value; m_Instanced = true; }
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
