// Stands in for UnityEngine.Collision: what a collision message tells the script of the other collider.
namespace UnityEngine
{
	public class Collision
	{
		internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			collider = other;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts;
		}

		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		/// <summary>The Transform of the other's rigidbody or, without one, of its collider.</summary>
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null) return body.transform;
				return collider != null ? collider.transform : null;
			}
		}
	}
}
