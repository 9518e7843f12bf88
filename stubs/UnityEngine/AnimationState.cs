// Stands in for UnityEngine.AnimationState: one clip of a legacy Animation, with its time, speed, weight and wrap mode.
// Its time runs with scaled time while it plays; a clip that does not loop stops at its end.
namespace UnityEngine
{
	public class AnimationState
	{
		internal Animation owner;
		bool m_Enabled;
		float m_Time;
		double m_Stamp;
		float m_Speed = 1f;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
		}

		internal AnimationState CopyFor(Animation animation)
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.owner = animation;
			return copy;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		WrapMode Mode
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (owner != null && owner.wrapMode != WrapMode.Default) return owner.wrapMode;
				return clip != null ? clip.wrapMode : WrapMode.Once;
			}
		}

		void Advance()
		{
			double now = Time.now;
			if (m_Enabled) m_Time += (float)(now - m_Stamp) * m_Speed;
			m_Stamp = now;
			WrapMode mode = Mode;
			if (m_Enabled && (mode == WrapMode.Once || mode == WrapMode.Default) && (m_Time >= length || m_Time < 0f && m_Speed < 0f))
			{
				m_Enabled = false;
				m_Time = 0f;
			}
		}

		internal bool Playing { get { Advance(); return m_Enabled; } }
		internal void Start()
		{
			Advance();
			if (!m_Enabled && m_Speed < 0f && m_Time == 0f) m_Time = length;
			m_Enabled = true;
			m_Stamp = Time.now;
		}
		internal void Stop()
		{
			m_Enabled = false;
			m_Time = 0f;
		}

		public bool enabled { get { Advance(); return m_Enabled; } set { Advance(); m_Enabled = value; } }
		public float speed { get { return m_Speed; } set { Advance(); m_Speed = value; } }
		/// <summary>Seconds into the clip (it may run past the length for looping modes, as in Unity).</summary>
		public float time { get { Advance(); return m_Time; } set { Advance(); m_Time = value; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}
	}
}
