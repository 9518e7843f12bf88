// Stands in for UnityEngine.Physics (PhysX in Unity) with plain physics: every physics step (EngineHost.physicsStep)
// it moves the awake non-kinematic Rigidbodies by their velocity and gravity, tests the enabled colliders of
// active objects for overlap, pushes a moving body out of what it hits (bounce by bounciness, friction), and
// sends OnCollisionEnter/Stay/Exit(Collision) and OnTriggerEnter/Stay/Exit(Collider) to the objects of both.
// Raycast, SphereCast and OverlapSphere look at the same shapes, with layer masks.
// Unity's layer collision matrix (project settings) is not known here: every layer meets every layer.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static bool hooked;
		static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

		/// <summary>Subscribes the step to the engine's physics step (once; colliders and bodies call it).</summary>
		internal static void Hook()
		{
			if (hooked) return;
			hooked = true;
			EngineHost.physicsStep += Step;
			EngineHost.resetting += () => { touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); };
		}

		// An unordered pair of colliders.
		struct Pair : System.IEquatable<Pair>
		{
			public readonly Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (Live(c)) list.Add(c);
			return list;
		}

		static bool Dynamic(Rigidbody body) { return body != null && !body.isKinematic; }

		// ---- the step ----

		struct Contact
		{
			public Collider a, b;
			public bool trigger;
			public Vector3 normal, point, relativeVelocity;
			public float depth;
		}

		static void Step(float dt)
		{
			List<Collider> colliders = LiveColliders();
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				if (body != null && body.gameObject.activeInHierarchy)
				{
					Vector3 from = body.transform.position;
					body.Integrate(dt);
					if (Dynamic(body)) Sweep(body, from, colliders);
				}

			int n = colliders.Count;
			PhysicsShape[] shapes = new PhysicsShape[n];
			Bounds[] boxes = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				shapes[i] = colliders[i].Shape();
				boxes[i] = shapes[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}

			List<Contact> contacts = new List<Contact>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ba = bodies[i], bb = bodies[j];
					if (ba == null && bb == null) continue;
					if (ba != null && ReferenceEquals(ba, bb)) continue;
					Collider a = colliders[i], b = colliders[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ba) && !Dynamic(bb)) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					Contact c = new Contact();
					if (!PhysicsShape.Overlap(shapes[i], shapes[j], out c.normal, out c.depth, out c.point)) continue;
					c.a = a; c.b = b; c.trigger = trigger;
					c.relativeVelocity = (ba != null ? ba.CurrentVelocity : Vector3.zero) - (bb != null ? bb.CurrentVelocity : Vector3.zero);
					if (!trigger) Respond(ba, bb, a, b, c.normal, c.depth);
					contacts.Add(c);
				}
			}

			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				if (body != null) body.UpdateSleep(dt);

			// Tell the scripts (after the step, as Unity does): enter/stay for each touching pair, exit for the rest.
			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>();
			foreach (Contact c in contacts)
			{
				Pair p = new Pair(c.a, c.b);
				bool stay = touching.ContainsKey(p) && touching[p] == c.trigger;
				now[p] = c.trigger;
				if (c.trigger) SendTrigger(c.a, c.b, stay ? "OnTriggerStay" : "OnTriggerEnter");
				else if (!stay || !Asleep(c.a) || !Asleep(c.b)) SendCollision(c, stay ? "OnCollisionStay" : "OnCollisionEnter");
			}
			foreach (KeyValuePair<Pair, bool> old in touching)
			{
				if (now.ContainsKey(old.Key)) continue;
				// As in Unity, no exit is told for a collider that was destroyed, disabled or deactivated.
				if (!Live(old.Key.a) || !Live(old.Key.b)) continue;
				if (old.Value) SendTrigger(old.Key.a, old.Key.b, "OnTriggerExit");
				else
				{
					Contact c = new Contact();
					c.a = old.Key.a; c.b = old.Key.b;
					c.normal = (c.b.transform.position - c.a.transform.position).normalized;
					c.point = (c.a.transform.position + c.b.transform.position) * 0.5f;
					SendCollision(c, "OnCollisionExit");
				}
			}
			touching = now;
		}

		// As Unity's continuous collision detection: a sphere that moves further in a step than its radius
		// stops just inside the first solid collider on its way, so the overlap test meets it there and a
		// fast ball does not pass through a player or a wall.
		static void Sweep(Rigidbody body, Vector3 from, List<Collider> colliders)
		{
			Vector3 move = body.transform.position - from;
			float distance = move.magnitude;
			foreach (SphereCollider sphere in body.GetComponents<SphereCollider>())
			{
				if (!Live(sphere) || sphere.isTrigger) continue;
				PhysicsShape shape = sphere.Shape();
				if (distance <= shape.radius) continue;
				Vector3 dir = move / distance, start = shape.center - move;
				float nearest = distance;
				foreach (Collider c in colliders)
				{
					if (c.isTrigger || !Live(c) || ReferenceEquals(c.attachedRigidbody, body)) continue;
					PhysicsShape other = c.Shape().Grown(shape.radius);
					float d;
					Vector3 normal;
					// Touching it already (a sphere grown by its scale), it stops at once if it moves in.
					if (other.Contains(start))
					{
						if (Vector3.Dot(other.CoreClosest(start) - start, dir) > 0f) nearest = 0f;
					}
					else if (other.Raycast(start, dir, nearest, out d, out normal)) nearest = d;
				}
				if (nearest < distance)
				{
					body.transform.position = from + dir * Mathf.Min(distance, nearest + shape.radius * 0.2f);
					return;
				}
			}
		}

		// Pushes the moving body (or both, by mass) apart and takes the closing speed out of them.
		static void Respond(Rigidbody ba, Rigidbody bb, Collider a, Collider b, Vector3 normal, float depth)
		{
			bool da = Dynamic(ba), db = Dynamic(bb);
			float ia = da ? 1f / (ba.mass > 0f ? ba.mass : 1f) : 0f;
			float ib = db ? 1f / (bb.mass > 0f ? bb.mass : 1f) : 0f;
			float sum = ia + ib;
			if (sum <= 0f) return;
			Vector3 va = ba != null ? ba.CurrentVelocity : Vector3.zero;
			Vector3 vb = bb != null ? bb.CurrentVelocity : Vector3.zero;
			float closing = Vector3.Dot(va - vb, normal);
			Vector3 dva = Vector3.zero, dvb = Vector3.zero;
			if (closing > 0f)
			{
				float bounce = (Bounciness(a) + Bounciness(b)) * 0.5f;
				float j = (1f + bounce) * closing / sum;
				dva -= normal * j * ia;
				dvb += normal * j * ib;
				// friction: slows the sliding along the surface by at most friction x the normal impulse
				Vector3 tangent = (va - vb) - normal * closing;
				float slide = tangent.magnitude;
				if (slide > 1E-06f)
				{
					float friction = (Friction(a) + Friction(b)) * 0.5f;
					float jt = Mathf.Min(slide / sum, friction * j);
					dva -= tangent / slide * jt * ia;
					dvb += tangent / slide * jt * ib;
				}
			}
			if (da) ba.Push(-normal * depth * ia / sum, dva);
			if (db) bb.Push(normal * depth * ib / sum, dvb);
			if (da && ba.IsSleeping() && dva != Vector3.zero) ba.WakeUp();
			if (db && bb.IsSleeping() && dvb != Vector3.zero) bb.WakeUp();
		}

		// As in Unity, bodies at rest are not told that they still touch.
		static bool Asleep(Collider c)
		{
			Rigidbody body = c.attachedRigidbody;
			return !Dynamic(body) || body.IsSleeping();
		}

		static float Bounciness(Collider c) { PhysicMaterial m = c.sharedMaterial; return m != null ? m.bounciness : 0f; }
		static float Friction(Collider c) { PhysicMaterial m = c.sharedMaterial; return m != null ? m.dynamicFriction : 0.6f; }

		// To each collider's object and, where it differs, to its rigidbody's object.
		static void Send(Collider to, string message, object arg)
		{
			if (to == null) return;
			GameObject go = to.gameObject;
			if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = to != null ? to.attachedRigidbody : null;
			if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static void SendTrigger(Collider a, Collider b, string message)
		{
			Send(a, message, b);
			if (b != null && a != null) Send(b, message, a);
		}

		static void SendCollision(Contact c, string message)
		{
			Collision forA = new Collision(c.b, c.relativeVelocity, new[] { new ContactPoint(c.point, -c.normal, c.a, c.b, -c.depth) });
			Collision forB = new Collision(c.a, -c.relativeVelocity, new[] { new ContactPoint(c.point, c.normal, c.b, c.a, -c.depth) });
			Send(c.a, message, forA);
			if (c.a != null && c.b != null) Send(c.b, message, forB);
		}

		// ---- queries ----

		// As in Unity 5, casts hit triggers too.
		static bool Queried(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

		// Every hit of a ray (radius 0) or a sphere (radius > 0) along direction within maxDistance.
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits;
			foreach (Collider c in LiveColliders())
			{
				if (!Queried(c, layerMask)) continue;
				PhysicsShape shape = c.Shape();
				float distance;
				Vector3 normal;
				if (!shape.Grown(radius).Raycast(origin, dir, maxDistance, out distance, out normal)) continue;
				Vector3 point = origin + dir * distance - normal * radius;
				hits.Add(new RaycastHit(c, point, normal, distance));
			}
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (hits.Count == 0) return false;
			hitInfo = hits[0];
			foreach (RaycastHit h in hits) if (h.distance < hitInfo.distance) hitInfo = h;
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(origin, direction, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, 0f, direction, maxDistance, layerMask).Count > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(Cast(origin, 0f, direction, maxDistance, layerMask), out hitInfo);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }


		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) { return SphereCast(origin, radius, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return SphereCast(origin, radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		/// <summary>A sphere swept along direction; colliders it overlaps at the start are not hit (as in Unity).</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(Cast(origin, radius, direction, maxDistance, layerMask), out hitInfo);
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, radius, direction, maxDistance, layerMask).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			PhysicsShape sphere = PhysicsShape.Sphere(position, radius);
			foreach (Collider c in LiveColliders())
			{
				if (!Queried(c, layerMask)) continue;
				Vector3 normal, point;
				float depth;
				if (PhysicsShape.Overlap(sphere, c.Shape(), out normal, out depth, out point)) list.Add(c);
			}
			return list.ToArray();
		}
	}
}
