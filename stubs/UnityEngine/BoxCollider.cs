// Stands in for UnityEngine.BoxCollider: an oriented box (centre and size in the object's space).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override PhysicsShape Shape() { return BoxShape(center, size); }
	}
}
