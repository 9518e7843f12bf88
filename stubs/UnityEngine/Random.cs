// Stands in for UnityEngine.Random: Unity's seedable random numbers (xorshift128), as Unity documents them.
// It starts from a fixed seed (again at EngineHost.Reset), so a run repeats unless the game or the host seeds it otherwise.
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static int m_Seed;

		static Random()
		{
			InitState(0);
			EngineHost.resetting += () => InitState(0);
		}

		public static void InitState(int seed)
		{
			m_Seed = seed;
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		/// <summary>The seed last set (setting it restarts the sequence).</summary>
		public static int seed { get { return m_Seed; } set { InitState(value); } }

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A number in 0..1, both ends included.</summary>
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

		/// <summary>A float in min..max, both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in min..max-1 (the top is excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return min + (int)(Next() % (uint)(max - min));
			if (min > max) return min - (int)(Next() % (uint)(min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 p;
				do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 p;
				do p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float a = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
		/// <summary>A uniformly random rotation.</summary>
		public static Quaternion rotation
		{
			get
			{
				float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
		public static Quaternion rotationUniform { get { return rotation; } }
	}
}
