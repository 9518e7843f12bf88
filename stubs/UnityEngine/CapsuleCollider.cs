// Stands in for UnityEngine.CapsuleCollider: a capsule along the object's x, y or z axis (direction 0, 1, 2).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override PhysicsShape Shape()
		{
			Vector3 s = transform.lossyScale;
			int d = Mathf.Clamp(direction, 0, 2);
			float along = Mathf.Abs(s[d]);
			float across = Mathf.Max(Mathf.Abs(s[(d + 1) % 3]), Mathf.Abs(s[(d + 2) % 3]));
			float r = radius * across;
			float halfSegment = Mathf.Max(0f, height * along * 0.5f - r);
			Vector3 axis = Vector3.zero;
			axis[d] = 1f;
			axis = transform.rotation * axis;
			Vector3 c = transform.TransformPoint(center);
			return PhysicsShape.Capsule(c - axis * halfSegment, c + axis * halfSegment, r);
		}
	}
}
