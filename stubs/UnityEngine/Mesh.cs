// Stands in for UnityEngine.Mesh: a mesh asset that keeps its vertices, uvs, triangles and bounds (nothing is drawn).
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];
		/// <summary>The mesh filter this mesh is the own copy of (see MeshFilter.mesh).</summary>
		internal MeshFilter owner;

		public Mesh() { name = ""; }

		/// <summary>A copy of the vertices; setting them recomputes the bounds, as in Unity.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = (Vector3[])value.Clone();
				Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
				bounds = b;
			}
		}
		public int vertexCount { get { return m_Vertices.Length; } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Bounds bounds { get; private set; }

		/// <summary>Nothing is lit, so no normals are kept.</summary>
		public void RecalculateNormals() { }
	}
}
