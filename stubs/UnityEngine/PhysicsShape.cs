// Part of the stand-in for Unity's physics (PhysX in Unity): the world shape of a collider and the plain
// geometry the stand-in physics uses: overlap with a contact normal and depth, closest points and ray casts.
// A shape is a core (a point, a segment or an oriented box) grown by a radius: sphere, capsule, box.
namespace UnityEngine
{
	internal struct PhysicsShape
	{
		public enum Kind { Point, Segment, Box }

		public Kind kind;
		public Vector3 center;      // point, box centre, segment middle
		public Vector3 p0, p1;      // segment ends
		public Quaternion rotation; // box
		public Vector3 half;        // box half size
		public float radius;

		public static PhysicsShape Sphere(Vector3 c, float r)
		{
			PhysicsShape s = new PhysicsShape();
			s.kind = Kind.Point; s.center = c; s.p0 = c; s.p1 = c; s.radius = r; s.rotation = Quaternion.identity;
			return s;
		}
		public static PhysicsShape Capsule(Vector3 a, Vector3 b, float r)
		{
			PhysicsShape s = new PhysicsShape();
			s.kind = Kind.Segment; s.p0 = a; s.p1 = b; s.center = (a + b) * 0.5f; s.radius = r; s.rotation = Quaternion.identity;
			return s;
		}
		public static PhysicsShape Box(Vector3 c, Quaternion rot, Vector3 half)
		{
			PhysicsShape s = new PhysicsShape();
			s.kind = Kind.Box; s.center = c; s.rotation = rot; s.half = half;
			return s;
		}

		/// <summary>The same shape grown by r (a box stays a box with bigger sides).</summary>
		public PhysicsShape Grown(float r)
		{
			PhysicsShape s = this;
			if (kind == Kind.Box) s.half += new Vector3(r, r, r);
			else s.radius += r;
			return s;
		}

		public Bounds bounds
		{
			get
			{
				if (kind == Kind.Box)
				{
					Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
					Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
					Vector3 az = rotation * new Vector3(0f, 0f, half.z);
					Vector3 e = new Vector3(
						Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
						Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
						Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
					return new Bounds(center, e * 2f);
				}
				Bounds b = new Bounds(p0, Vector3.zero);
				b.Encapsulate(p1);
				b.Expand(radius * 2f);
				return b;
			}
		}

		// The point of the core nearest to p.
		public Vector3 CoreClosest(Vector3 p)
		{
			switch (kind)
			{
				case Kind.Point: return center;
				case Kind.Segment: return SegmentClosest(p0, p1, p);
				default:
					Vector3 l = Quaternion.Inverse(rotation) * (p - center);
					l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
					return center + rotation * l;
			}
		}

		/// <summary>The point of the shape nearest to p (p itself when inside).</summary>
		public Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = CoreClosest(p);
			Vector3 d = p - c;
			if (d.magnitude <= radius) return p;
			return c + d.normalized * radius;
		}

		public bool Contains(Vector3 p) { return (CoreClosest(p) - p).magnitude <= radius; }

		static Vector3 SegmentClosest(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			if (len < 1E-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		// Closest points of two segments.
		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a < 1E-12f && e < 1E-12f) { c1 = p1; c2 = p2; return; }
			if (a < 1E-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1E-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > 1E-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		// Closest points of the cores of a (point or segment) and b (a box): alternating projections.
		static void CoreToBox(PhysicsShape a, PhysicsShape box, out Vector3 ca, out Vector3 cb)
		{
			ca = a.kind == Kind.Point ? a.center : SegmentClosest(a.p0, a.p1, box.center);
			cb = box.CoreClosest(ca);
			if (a.kind == Kind.Point) return;
			for (int i = 0; i < 16; i++)
			{
				Vector3 next = SegmentClosest(a.p0, a.p1, cb);
				cb = box.CoreClosest(next);
				if ((next - ca).sqrMagnitude < 1E-12f) { ca = next; break; }
				ca = next;
			}
		}

		// For a point inside the box: the face it is nearest to (world normal) and how deep it is.
		static void BoxFace(PhysicsShape box, Vector3 p, out Vector3 normal, out float depth)
		{
			Vector3 l = Quaternion.Inverse(box.rotation) * (p - box.center);
			depth = float.PositiveInfinity;
			normal = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float d = box.half[i] - Mathf.Abs(l[i]);
				if (d < depth)
				{
					depth = d;
					Vector3 n = Vector3.zero;
					n[i] = l[i] >= 0f ? 1f : -1f;
					normal = box.rotation * n;
				}
			}
		}

		/// <summary>True when the shapes touch; normal points from a to b, depth is how far they overlap.</summary>
		public static bool Overlap(PhysicsShape a, PhysicsShape b, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.up; depth = 0f; point = a.center;
			if (a.kind == Kind.Box && b.kind == Kind.Box) return BoxBox(a, b, out normal, out depth, out point);
			bool flip = a.kind == Kind.Box;
			if (flip) { PhysicsShape t = a; a = b; b = t; }

			Vector3 ca, cb;
			if (b.kind == Kind.Box) CoreToBox(a, b, out ca, out cb);
			else if (a.kind == Kind.Point && b.kind == Kind.Point) { ca = a.center; cb = b.center; }
			else if (a.kind == Kind.Point) { ca = a.center; cb = SegmentClosest(b.p0, b.p1, ca); }
			else if (b.kind == Kind.Point) { cb = b.center; ca = SegmentClosest(a.p0, a.p1, cb); }
			else SegmentSegment(a.p0, a.p1, b.p0, b.p1, out ca, out cb);

			float r = a.radius + b.radius;
			Vector3 d = cb - ca;
			float dist = d.magnitude;
			if (dist > r) return false;
			if (dist > 1E-05f)
			{
				normal = d / dist;
				depth = r - dist;
			}
			else if (b.kind == Kind.Box)
			{
				// a's core is inside the box: push out through the nearest face
				BoxFace(b, ca, out normal, out depth);
				normal = -normal;
				depth += a.radius;
			}
			else
			{
				normal = b.center - a.center;
				normal = normal.sqrMagnitude > 1E-10f ? normal.normalized : Vector3.up;
				depth = r;
			}
			point = ca + normal * (a.radius - depth * 0.5f);
			if (flip) normal = -normal;
			return true;
		}

		// Separating axis test of two oriented boxes.
		static bool BoxBox(PhysicsShape a, PhysicsShape b, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.up; depth = float.PositiveInfinity; point = a.center;
			Vector3[] ua = { a.rotation * Vector3.right, a.rotation * Vector3.up, a.rotation * Vector3.forward };
			Vector3[] ub = { b.rotation * Vector3.right, b.rotation * Vector3.up, b.rotation * Vector3.forward };
			Vector3 t = b.center - a.center;
			Vector3[] axes = new Vector3[15];
			for (int i = 0; i < 3; i++) { axes[i] = ua[i]; axes[3 + i] = ub[i]; }
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++) axes[6 + i * 3 + j] = Vector3.Cross(ua[i], ub[j]);
			foreach (Vector3 axis0 in axes)
			{
				if (axis0.sqrMagnitude < 1E-8f) continue;
				Vector3 axis = axis0.normalized;
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++)
				{
					ra += a.half[i] * Mathf.Abs(Vector3.Dot(ua[i], axis));
					rb += b.half[i] * Mathf.Abs(Vector3.Dot(ub[i], axis));
				}
				float dist = Vector3.Dot(t, axis);
				float overlap = ra + rb - Mathf.Abs(dist);
				if (overlap < 0f) return false;
				if (overlap < depth)
				{
					depth = overlap;
					normal = dist >= 0f ? axis : -axis;
				}
			}
			point = (a.CoreClosest(b.center) + b.CoreClosest(a.center)) * 0.5f;
			return true;
		}

		/// <summary>Where a ray from outside first meets the shape (false from inside, as in Unity).</summary>
		public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = -dir;
			if (Contains(origin)) return false;
			float best = float.PositiveInfinity;
			if (kind == Kind.Box)
			{
				Quaternion inv = Quaternion.Inverse(rotation);
				Vector3 o = inv * (origin - center), d = inv * dir;
				float tMin = 0f, tMax = float.PositiveInfinity;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					if (Mathf.Abs(d[i]) < 1E-12f)
					{
						if (o[i] < -half[i] || o[i] > half[i]) return false;
						continue;
					}
					float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tMin) { tMin = t1; axis = i; }
					if (t2 < tMax) tMax = t2;
					if (tMin > tMax) return false;
				}
				if (axis < 0) return false;
				best = tMin;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0f ? -1f : 1f;
				normal = rotation * n;
			}
			else
			{
				best = SphereHit(origin, dir, p0, radius);
				if (kind == Kind.Segment)
				{
					best = Mathf.Min(best, SphereHit(origin, dir, p1, radius));
					best = Mathf.Min(best, CylinderHit(origin, dir, p0, p1, radius));
				}
				if (float.IsPositiveInfinity(best)) return false;
				Vector3 p = origin + dir * best;
				normal = (p - CoreClosest(p)).normalized;
			}
			if (best > maxDistance) return false;
			distance = best;
			return true;
		}

		static float SphereHit(Vector3 o, Vector3 d, Vector3 c, float r)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			float h = b * b - cc;
			if (h < 0f) return float.PositiveInfinity;
			float t = -b - Mathf.Sqrt(h);
			return t >= 0f ? t : float.PositiveInfinity;
		}

		// The side of the cylinder between a and b (caps left to the end spheres).
		static float CylinderHit(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
		{
			Vector3 ba = b - a, oc = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoc = Vector3.Dot(ba, oc);
			float k2 = baba - bard * bard;
			if (baba < 1E-12f || Mathf.Abs(k2) < 1E-10f) return float.PositiveInfinity;
			float k1 = baba * Vector3.Dot(oc, d) - baoc * bard;
			float k0 = baba * Vector3.Dot(oc, oc) - baoc * baoc - r * r * baba;
			float h = k1 * k1 - k2 * k0;
			if (h < 0f) return float.PositiveInfinity;
			float t = (-k1 - Mathf.Sqrt(h)) / k2;
			float y = baoc + t * bard;
			return t >= 0f && y > 0f && y < baba ? t : float.PositiveInfinity;
		}
	}
}
