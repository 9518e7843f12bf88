// Stands in for UnityEngine.RaycastHit: where a ray or sphere cast met a collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_Collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		/// <summary>The Transform of the rigidbody or, without one, of the collider that was hit.</summary>
		public Transform transform
		{
			get
			{
				if (m_Collider == null) return null;
				Rigidbody body = m_Collider.attachedRigidbody;
				return body != null ? body.transform : m_Collider.transform;
			}
		}
	}
}
