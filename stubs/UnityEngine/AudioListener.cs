// Stands in for UnityEngine.AudioListener: the global listener volume and pause flag (no sound is heard).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		static AudioListener()
		{
			EngineHost.resetting += () => { volume = 1f; pause = false; };
		}

		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }

		/// <summary>No sound is made: the spectrum is all zeros.</summary>
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { System.Array.Clear(samples, 0, samples.Length); }
	}
}
