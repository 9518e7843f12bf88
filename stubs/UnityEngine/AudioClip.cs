// Stands in for UnityEngine.AudioClip: a sound asset known by its name and length (no sound data).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_Length;

		/// <summary>A blank clip: its length is 0.</summary>
		internal AudioClip() { name = ""; }

		/// <summary>Length in seconds.</summary>
		public float length { get { return m_Length; } }
		public int frequency { get { return 44100; } }
		public int channels { get { return 2; } }
		public int samples { get { return (int)(m_Length * 44100f); } }

		/// <summary>There is no sound data to load or unload: both succeed.</summary>
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}
}
