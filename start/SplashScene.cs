using UnityEngine;

/// <summary>
/// Build index 0, the splash scene.
/// </summary>
public static class SplashScene
{
	public static void Build ()
	{
	}
}
