// Stands in for UnityEngine.Application (scene loading by build index through EngineHost's scene table,
// quitting, data paths) and UnityEngine.AsyncOperation, ThreadPriority.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string persistentPath;

		/// <summary>Set by the host (EngineHost.dataPath); the folder is made when first asked for.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null)
					persistentPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			internal set { persistentPath = value; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>The build index of the last scene loaded (not additively).</summary>
		public static int loadedLevel { get; internal set; }

		/// <summary>Loads the scene at the end of this frame, destroying every object not kept by DontDestroyOnLoad.</summary>
		public static void LoadLevel(int index)
		{
			EngineHost.QueueLoad(index, false, new AsyncOperation { immediate = true });
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return EngineHost.QueueLoad(index, false, new AsyncOperation { progress = 0f });
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return EngineHost.QueueLoad(index, true, new AsyncOperation { progress = 0f });
		}

		/// <summary>Sends OnApplicationQuit to every script, then asks the host to stop.</summary>
		public static void Quit()
		{
			EngineHost.Quit();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>The load it stands for; immediate for LoadLevel (no progress frames).</summary>
		internal int buildIndex;
		internal bool additive, immediate;

		public AsyncOperation()
		{
		}

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
