// Stands in for UnityEngine.Collider: the shape the stand-in physics tests (see Physics). A bare Collider
// (a blank one made for missing scene content) is a unit box, like a BoxCollider of size 1.
namespace UnityEngine
{
	public class Collider : Component
	{
		PhysicMaterial m_Material;

		public Collider() { Physics.Hook(); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }
		/// <summary>This collider's own copy of its material, made on first read as in Unity.</summary>
		public PhysicMaterial material
		{
			get
			{
				if (m_Material == null || m_Material.owner != this)
				{
					PhysicMaterial copy = new PhysicMaterial();
					if (m_Material != null)
					{
						copy.name = m_Material.name + " (Instance)";
						copy.dynamicFriction = m_Material.dynamicFriction;
						copy.bounciness = m_Material.bounciness;
					}
					copy.owner = this;
					m_Material = copy;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				if (value != null && value.owner == null) value.owner = this;
			}
		}

		/// <summary>The nearest Rigidbody on this object or above it.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The world box around the shape.</summary>
		public Bounds bounds { get { return Shape().bounds; } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float distance;
			Vector3 normal;
			hitInfo = new RaycastHit();
			if (!Shape().Raycast(ray.origin, ray.direction, maxDistance, out distance, out normal)) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}

		/// <summary>The collider's shape in world space.</summary>
		internal virtual PhysicsShape Shape()
		{
			return BoxShape(Vector3.zero, Vector3.one);
		}

		internal PhysicsShape BoxShape(Vector3 center, Vector3 size)
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
			return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, half);
		}
	}
}
