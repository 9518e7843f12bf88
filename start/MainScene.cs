using UnityEngine;

/// <summary>
/// Build index 2, the main scene.
/// </summary>
public static class MainScene
{
	public static void Build ()
	{
	}
}
