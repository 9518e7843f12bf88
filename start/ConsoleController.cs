using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Player 1's controller is the console: each line is a button pressed for a moment, or
/// "wait N" (seconds). A line may name another controller before the button ("2 a"). At the end
/// of the input the game runs on for a few seconds and quits.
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
			float seconds;
			int controller;
			if (words.Length == 2 && int.TryParse (words [0], out controller) && controller >= 1 && controller <= Rewired.ReInput.players.playerCount)
				words = new[] { words [1] };
			else
				controller = 1;
			if (words [0] == "wait" && words.Length == 2 && float.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				EngineHost.Run (seconds);
			else if (words.Length > 1 || !Press (Rewired.ReInput.players.GetPlayer (controller - 1), words [0]))
				EngineHost.Show ("Unknown input: " + line.Trim () + " (buttons: a b x y start up down left right lt rt rb, each after a controller number 1 to 8 or not; wait N)");
		}
		EngineHost.Run (runOnTime);
		if (!EngineHost.quitRequested)
			Application.Quit ();
	}

	static bool Press (Rewired.Player player, string button)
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
		case "lt": axis = "LT"; break;
		case "rt": axis = "RT"; break;
		default:
			return false;
		}
		if (axis != null)
			player.SetAxis (axis, value);
		else
			player.SetButton (button, true);
		EngineHost.Run (pressTime);
		if (axis != null)
			player.SetAxis (axis, 0f);
		else
			player.SetButton (button, false);
		// Released for a frame, so the same button on the next line is a new press.
		EngineHost.Step ();
		return true;
	}
}
