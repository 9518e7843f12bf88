// Stands in for UnityEngine.MeshCollider: tested by the box of its object's mesh bounds (no triangles are tested).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		internal override PhysicsShape Shape()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			Bounds b = mesh != null ? mesh.bounds : new Bounds();
			return BoxShape(b.center, b.size);
		}
	}
}
