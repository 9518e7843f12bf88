// Stands in for UnityEngine.SphereCollider: a sphere (centre in the object's space, radius scaled by the largest scale).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override PhysicsShape Shape()
		{
			Vector3 s = transform.lossyScale;
			float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			return PhysicsShape.Sphere(transform.TransformPoint(center), radius * scale);
		}
	}
}
