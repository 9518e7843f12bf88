using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The program's start: does the Unity player's part. Registers the scenes, loads build index 0,
/// runs the frame loop and reads the console as player 1's controller. Saved data goes to the
/// folder data/ beside the program.
/// </summary>
public static class Program
{
	public static int Main (string[] args)
	{
		EngineHost.dataPath = Path.Combine (AppContext.BaseDirectory, "data");
		Directory.CreateDirectory (EngineHost.dataPath);
		SceneTable.Register ();
		ConsoleScreen.Attach ();
		EngineHost.LoadScene (0);
		ConsoleController.Run (Console.In);
		return 0;
	}
}
