using UnityEngine;

/// <summary>
/// Build indices 3..7: the five arenas, each holding its Level script.
/// </summary>
public static class ArenaScenes
{
	public static void Build (int level)
	{
	}
}
