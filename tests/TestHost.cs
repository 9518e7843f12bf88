using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		// A fresh program: no match replay kept from an earlier test, and the game's static lists
		// of objects (sounds, balls, crates, puddles, ...) empty as a new process has them.
		GameManager.replay = null;
		foreach (System.Type type in typeof (GameManager).Assembly.GetTypes ())
			foreach (FieldInfo field in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition () == typeof (List<>)
					&& typeof (Object).IsAssignableFrom (field.FieldType.GetGenericArguments () [0]))
					((IList)field.GetValue (null)).Clear ();
		string folder = Path.Combine (Path.GetTempPath (), "gametests", Path.GetRandomFileName ());
		Directory.CreateDirectory (folder);
		EngineHost.dataPath = folder;
		screen = new StringWriter ();
		EngineHost.output = screen;
		Random.InitState (1);
		return folder;
	}

	/// <summary>
	/// The main scene on a fresh engine; the first start asks for a language, and A picks
	/// English, which restarts the scene on the title.
	/// </summary>
	public static void ToTitle ()
	{
		Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Run (2f);
		Press ("A");
		EngineHost.Run (3f);
	}

	/// <summary>
	/// Each button, or the left stick to one side, pressed in turn for a moment on a controller (0
	/// is controller 1), then let go for half a second.
	/// </summary>
	public static void Press (params string[] buttons)
	{
		PressOn (0, buttons);
	}

	public static void PressOn (int pad, params string[] buttons)
	{
		Rewired.Player controller = Rewired.ReInput.players.GetPlayer (pad);
		foreach (string button in buttons) {
			string axis = button == "Up" || button == "Down" ? "LSV" : button == "Left" || button == "Right" ? "LSH" : null;
			if (axis != null)
				controller.SetAxis (axis, button == "Up" || button == "Right" ? 1f : -1f);
			else
				controller.SetButton (button, true);
			EngineHost.Run (0.1f);
			if (axis != null)
				controller.SetAxis (axis, 0f);
			else
				controller.SetButton (button, false);
			EngineHost.Run (0.5f);
		}
	}

	public static MenuObj Menu ()
	{
		return MenuManager.menuManager.GetActiveMenu ();
	}

	/// <summary>
	/// What was shown, with no exception logged on the way.
	/// </summary>
	public static string Shown ()
	{
		string shown = screen.ToString ();
		Assert.DoesNotContain ("Exception", shown);
		return shown;
	}
}
