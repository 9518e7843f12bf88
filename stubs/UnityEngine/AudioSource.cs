// Stands in for UnityEngine.AudioSource: keeps its clip and settings; "plays" for the clip's length in
// scaled time (isPlaying, time), looping if set, while it is enabled on an active object. No sound is made.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		double m_Start;         // scaled time at which the clip (would have) started at time 0
		float m_PausedAt;       // clip time when paused
		double m_OneShotsEnd;   // scaled time at which the last one-shot ends

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public bool bypassEffects { get; set; }

		float Length { get { return clip != null ? clip.length : 0f; } }

		// As in Unity, a source stops when it or its object is disabled.
		internal override void OnHostActivated() { Stop(); }

		bool Live()
		{
			if (isActiveAndEnabled) return true;
			m_Playing = false;
			m_Paused = false;
			m_OneShotsEnd = 0;
			return false;
		}

		bool ClipPlaying
		{
			get
			{
				if (!Live() || !m_Playing || m_Paused || clip == null) return false;
				return loop || Time.now - m_Start < Length;
			}
		}

		public bool isPlaying { get { return ClipPlaying || (!m_Paused && Time.now < m_OneShotsEnd); } }

		/// <summary>Where the clip is, in seconds.</summary>
		public float time
		{
			get
			{
				if (m_Paused) return m_PausedAt;
				if (!ClipPlaying) return 0f;
				float t = Mathf.Max(0f, (float)(Time.now - m_Start));
				return loop && Length > 0f ? t % Length : t;
			}
			set
			{
				if (m_Paused) m_PausedAt = value;
				else m_Start = Time.now - value;
			}
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (!Live()) return;
			m_Playing = true;
			m_Paused = false;
			m_Start = Time.now + delay;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !Live()) return;
			m_OneShotsEnd = System.Math.Max(m_OneShotsEnd, Time.now + clip.length);
		}
		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_OneShotsEnd = 0;
		}
		public void Pause()
		{
			if (m_Paused || !ClipPlaying) return;
			m_PausedAt = time;
			m_Paused = true;
		}
		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_Start = Time.now - m_PausedAt;
		}

		/// <summary>No sound is made: the spectrum is all zeros.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { System.Array.Clear(samples, 0, samples.Length); }
		public void GetOutputData(float[] samples, int channel) { System.Array.Clear(samples, 0, samples.Length); }
	}

	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
}
