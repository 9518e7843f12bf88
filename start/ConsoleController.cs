using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Player 1's controller is the console: each line is a button pressed for a moment, "hold" with
/// buttons held together for N seconds and let go, or "wait N" (seconds). A line may name another
/// controller before its buttons ("2 a"). At the end of the input the game runs on for a few
/// seconds and quits.
/// </summary>
public static class ConsoleController
{
	const float pressTime = 0.1f;
	const float runOnTime = 3f;

	public static void Run (TextReader input)
	{
		string line;
		while (!EngineHost.quitRequested && (line = input.ReadLine ()) != null) {
			string[] words = line.Trim ().ToLowerInvariant ().Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			int controller;
			if (words.Length > 1 && int.TryParse (words [0], out controller) && controller >= 1 && controller <= Rewired.ReInput.players.playerCount)
				words = words [1..];
			else
				controller = 1;
			Rewired.Player player = Rewired.ReInput.players.GetPlayer (controller - 1);
			float seconds = pressTime;
			bool hold = words [0] == "hold" && words.Length > 2;
			string[] buttons = hold ? words [1..^1] : words;
			if (words [0] == "wait" && words.Length == 2 && float.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				EngineHost.Run (seconds);
			else if ((hold ? float.TryParse (words [^1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) : words.Length == 1)
				&& Array.TrueForAll (buttons, button => Set (player, button, false)))
				Hold (player, buttons, seconds);
			else
				EngineHost.Show ("Unknown input: " + line.Trim () + " (buttons: a b x y start up down left right lt rt rb rup rdown rleft rright; hold BUTTONS N; each after a controller number 1 to 8 or not; wait N)");
		}
		EngineHost.Run (runOnTime);
		if (!EngineHost.quitRequested)
			Application.Quit ();
	}

	/// <summary>
	/// The buttons go down together for the time given, then up for a frame, so the same button on
	/// the next line is a new press.
	/// </summary>
	static void Hold (Rewired.Player player, string[] buttons, float seconds)
	{
		foreach (string button in buttons)
			Set (player, button, true);
		EngineHost.Run (seconds);
		foreach (string button in buttons)
			Set (player, button, false);
		EngineHost.Step ();
	}

	/// <summary>
	/// A button goes down or up; the sticks' directions and the triggers are axes.
	/// </summary>
	static bool Set (Rewired.Player player, string button, bool down)
	{
		string axis = null;
		float value = 1f;
		switch (button) {
		case "a": case "b": case "x": case "y": case "rb":
			button = button.ToUpperInvariant ();
			break;
		case "start":
			button = "Start";
			break;
		case "up": axis = "LSV"; break;
		case "down": axis = "LSV"; value = -1f; break;
		case "left": axis = "LSH"; value = -1f; break;
		case "right": axis = "LSH"; break;
		case "rup": axis = "RSV"; break;
		case "rdown": axis = "RSV"; value = -1f; break;
		case "rleft": axis = "RSH"; value = -1f; break;
		case "rright": axis = "RSH"; break;
		case "lt": axis = "LT"; break;
		case "rt": axis = "RT"; break;
		default:
			return false;
		}
		if (axis != null)
			player.SetAxis (axis, down ? value : 0f);
		else
			player.SetButton (button, down);
		return true;
	}
}
