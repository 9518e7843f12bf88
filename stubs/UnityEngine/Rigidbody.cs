// Stands in for UnityEngine.Rigidbody: a body the stand-in physics moves by its velocity, gravity and forces
// every physics step (see Physics). Plain, not PhysX: one mass, no inertia tensor; forces apply at once.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		bool m_Sleeping;
		float m_StillTime;

		public Rigidbody() { Physics.Hook(); }

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		/// <summary>The energy per mass below which the body falls asleep (a negative one keeps it awake).</summary>
		public float sleepThreshold { get; set; } = 0.005f;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; WakeUp(); } }
		/// <summary>Radians per second about each axis.</summary>
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; WakeUp(); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public bool IsSleeping() { return m_Sleeping; }
		public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
		public void WakeUp() { m_Sleeping = false; m_StillTime = 0f; }

		float Mass { get { return mass > 0f ? mass : 1f; } }

		// The change of velocity a force makes in one physics step.
		Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return force / Mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				case ForceMode.Impulse: return force / Mass;
				default: return force;
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			velocity = m_Velocity + Change(force, mode);
		}
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force, ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			angularVelocity = m_AngularVelocity + Change(torque, mode);
		}
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		/// <summary>A push away from the explosion, fading to nothing at its radius (full everywhere for radius 0).</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = transform.position - from;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = dist > 1E-05f ? d / dist : Vector3.up;
			AddForce(dir * explosionForce * scale, mode);
		}

		/// <summary>One step of motion: forces, gravity, drag, constraints, then position and rotation.</summary>
		internal void Integrate(float dt)
		{
			if (isKinematic || m_Sleeping) return;
			ConstantForce cf = GetComponent<ConstantForce>();
			if (cf != null && cf.enabled) m_Velocity += cf.force / Mass * dt;
			if (useGravity) m_Velocity += Physics.gravity * dt;
			m_Velocity *= Mathf.Clamp01(1f - drag * dt);
			m_AngularVelocity *= Mathf.Clamp01(1f - 0.05f * dt);
			if (m_AngularVelocity.magnitude > maxAngularVelocity) m_AngularVelocity = m_AngularVelocity.normalized * maxAngularVelocity;
			Constrain();
			if (m_Velocity != Vector3.zero) transform.position += m_Velocity * dt;
			float turn = m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, m_AngularVelocity) * transform.rotation;
		}

		internal void Constrain()
		{
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) m_Velocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) m_Velocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) m_Velocity.z = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) m_AngularVelocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) m_AngularVelocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) m_AngularVelocity.z = 0f;
		}

		// Velocity changes made by the collision response (they do not wake or count as forces).
		internal void Push(Vector3 move, Vector3 velocityChange)
		{
			transform.position += move;
			m_Velocity += velocityChange;
			Constrain();
		}
		internal Vector3 CurrentVelocity { get { return m_Velocity; } }

		/// <summary>As in PhysX: a body whose energy stays under the threshold for 0.4 s falls asleep.</summary>
		internal void UpdateSleep(float dt)
		{
			if (isKinematic || m_Sleeping || sleepThreshold < 0f) return;
			float energy = 0.5f * (m_Velocity.sqrMagnitude + m_AngularVelocity.sqrMagnitude);
			if (energy < sleepThreshold) m_StillTime += dt;
			else m_StillTime = 0f;
			if (m_StillTime >= 0.4f) Sleep();
		}
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
}
