using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: its own temporary data folder, the console kept in a writer.
/// </summary>
public static class TestHost
{
	public static StringWriter screen;

	public static string Fresh ()
	{
		EngineHost.Reset ();
		// A fresh program: no match replay kept from an earlier test.
		GameManager.replay = null;
		string folder = Path.Combine (Path.GetTempPath (), "gametests", Path.GetRandomFileName ());
		Directory.CreateDirectory (folder);
		EngineHost.dataPath = folder;
		screen = new StringWriter ();
		EngineHost.output = screen;
		Random.InitState (1);
		return folder;
	}
}
