using UnityEngine;

/// <summary>
/// The scene table: a builder for each build index, placing the scripts each missing Unity scene
/// holds (see README.md). The start and the tests use it.
/// </summary>
public static class SceneTable
{
	public static void Register ()
	{
		EngineHost.RegisterScene (0, SplashScene.Build);
		EngineHost.RegisterScene (2, MainScene.Build);
		// Arenas 0..4 (Gym, Roundabout, Beach, OilRig, Hell) are build indices 3..7.
		for (int level = 0; level < 5; level++) {
			int arena = level;
			EngineHost.RegisterScene (arena + 3, () => ArenaScenes.Build (arena));
		}
	}
}
