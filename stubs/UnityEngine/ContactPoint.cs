// Stands in for UnityEngine.ContactPoint: a point where two colliders touch; the normal points toward this collider.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			this.point = point;
			this.normal = normal;
			this.thisCollider = thisCollider;
			this.otherCollider = otherCollider;
			this.separation = separation;
		}

		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }
		public Collider thisCollider { get; private set; }
		public Collider otherCollider { get; private set; }
		public float separation { get; private set; }
	}
}
