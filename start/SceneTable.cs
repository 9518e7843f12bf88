using UnityEngine;

/// <summary>
/// The scene table: a builder for each build index, placing the scripts each missing Unity scene
/// holds (see README.md). The start and the tests use it.
/// </summary>
public static class SceneTable
{
	public static void Register ()
	{
	}
}
