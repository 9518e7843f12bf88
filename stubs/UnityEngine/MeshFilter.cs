// Stands in for UnityEngine.MeshFilter: holds the mesh of its object; reading mesh gives it its own copy first, as Unity does.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		internal Mesh sharedMesh { get { return m_Mesh; } }
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null || m_Mesh.owner != this)
				{
					Mesh copy = new Mesh();
					if (m_Mesh != null)
					{
						copy.name = m_Mesh.name + " Instance";
						copy.vertices = m_Mesh.vertices;
						copy.uv = m_Mesh.uv;
						copy.triangles = m_Mesh.triangles;
					}
					copy.owner = this;
					m_Mesh = copy;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				if (value != null && value.owner == null) value.owner = this;
			}
		}
	}
}
