// Stands in for UnityEngine.MeshFilter: holds the mesh of its object; reading mesh gives it its own copy first, as Unity does.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Instanced;

		internal Mesh sharedMesh { get { return m_Mesh; } }
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced)
				{
					Mesh copy = new Mesh();
					if (m_Mesh != null)
					{
						copy.name = m_Mesh.name + " Instance";
						copy.vertices = m_Mesh.vertices;
						copy.uv = m_Mesh.uv;
						copy.triangles = m_Mesh.triangles;
					}
					m_Mesh = copy;
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}
}
