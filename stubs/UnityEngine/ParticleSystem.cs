// Stands in for UnityEngine.ParticleSystem (the Unity 5.x API): keeps its settings and play state.
// Nothing is drawn or simulated: particleCount counts the particles made by Emit while they live.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		double m_PlayStart;
		readonly List<double> deaths = new List<double>();

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;

		/// <summary>From Play until Stop; a system that does not loop ends with its last particles' life.</summary>
		public bool isPlaying
		{
			get
			{
				if (!Live() || !m_Playing || m_Paused) return false;
				return loop || Time.now < m_PlayStart + duration + startLifetime;
			}
		}

		public int particleCount
		{
			get
			{
				double now = Time.now;
				if (!Live()) return 0;
				deaths.RemoveAll(d => d <= now);
				return deaths.Count;
			}
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			List<ParticleSystem> list = new List<ParticleSystem>();
			if (withChildren) list.AddRange(GetComponentsInChildren<ParticleSystem>());
			if (!list.Contains(this)) list.Insert(0, this);
			return list;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.isPlaying && !ps.m_Paused) ps.m_PlayStart = Time.now;
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.deaths.Clear();
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) if (ps.isPlaying || ps.particleCount > 0) return true;
			return false;
		}
		/// <summary>Makes count particles that live startLifetime seconds.</summary>
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) deaths.Add(Time.now + startLifetime);
		}
		/// <summary>Restarts the system (and its children) t seconds in, and leaves it paused there, as Unity does.</summary>
		public void Simulate(float t)
		{
			foreach (ParticleSystem ps in Systems(true))
			{
				ps.deaths.Clear();
				ps.m_Playing = true;
				ps.m_Paused = true;
				ps.m_PlayStart = Time.now - t;
			}
		}

		// As in Unity, a system whose object is deactivated stops and loses its particles.
		internal override void OnHostActivated() { Stop(false); Clear(false); }

		bool Live()
		{
			if (gameObject.activeInHierarchy) return true;
			m_Playing = false;
			m_Paused = false;
			deaths.Clear();
			return false;
		}
	}
}
