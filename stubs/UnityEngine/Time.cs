// Stands in for UnityEngine.Time: simulated time; EngineHost steps frames of 1/60 s, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 60f;
		/// <summary>Scaled time at the start of this frame, kept in double so long runs stay exact.</summary>
		internal static double now, fixedNow, unscaledNow, levelLoadTime;
		internal static float frameDelta;
		internal static bool inFixedStep;
		static float scale = 1f;

		public static float time
		{
			get { return (float)(inFixedStep ? fixedNow : now); }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float unscaledTime
		{
			get { return (float)unscaledNow; }
		}

		public static float unscaledDeltaTime { get; internal set; }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return scale; }
			set
			{
				if (value < 0f)
					Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
				else
					scale = value;
			}
		}

		public static float realtimeSinceStartup
		{
			get { return (float)unscaledNow; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(now - levelLoadTime); }
		}

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = fixedNow = unscaledNow = levelLoadTime = 0;
			frameDelta = 0f;
			unscaledDeltaTime = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
