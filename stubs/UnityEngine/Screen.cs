// Stands in for UnityEngine.Screen, Resolution and Cursor: a simulated 1920x1080 display; a new
// resolution takes effect at the start of the next frame, as in Unity, and the player keeps it in
// PlayerPrefs under Unity's own keys for its next start.
namespace UnityEngine
{
	public static class Screen
	{
		static int pendingWidth, pendingHeight;
		static bool pendingFullScreen, pending;

		public static int width { get; private set; } = 1920;

		public static int height { get; private set; } = 1080;

		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			pendingWidth = width;
			pendingHeight = height;
			pendingFullScreen = fullscreen;
			pending = true;
		}

		internal static void ApplyPending()
		{
			if (!pending)
				return;
			pending = false;
			width = pendingWidth;
			height = pendingHeight;
			fullScreen = pendingFullScreen;
			PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
		}

		/// <summary>The player starts with the screen it kept, as Unity's standalone player does.</summary>
		internal static void LoadSaved()
		{
			width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920);
			height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080);
			fullScreen = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) != 0;
		}

		internal static void Reset()
		{
			pending = false;
			width = 1920;
			height = 1080;
			fullScreen = true;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
