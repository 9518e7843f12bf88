/*
 * Checks that the options and match options written by SaveOptions come back when the main scene
 * starts again on the same data folder, and that an unreadable options file leaves the defaults.
 * Both tests start the scene through MainScene, which puts a clean engine on the given folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	static void MainScene (string folder)
	{
		EngineHost.Reset ();
		EngineHost.dataPath = folder;
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		// One frame lets the loaded scene start and read its options from the folder.
		EngineHost.Step ();
	}

	[Fact]
	public void SavedOptionsAndMatchOptionsComeBack ()
	{
		string folder = TestHost.Fresh ();
		MainScene (folder);
		Options.currentOptions.language = GameManager.Language.deu;
		Options.currentOptions.sound_Music = 0.3f;
		Options.currentOptions.keyboardController = 2;
		Options.currentMatchOptions.pointsToWin = 8;
		Options.currentMatchOptions.scoreMethod = Options.ScoreMethod.Survivor;
		Options.currentMatchOptions.levelHazardsOn [2] [1] = false;
		Options.options.SaveOptions ();

		MainScene (folder);
		Assert.Equal (GameManager.Language.deu, Options.currentOptions.language);
		Assert.Equal (0.3f, Options.currentOptions.sound_Music);
		Assert.Equal (2, Options.currentOptions.keyboardController);
		Assert.Equal (8, Options.currentMatchOptions.pointsToWin);
		Assert.Equal (Options.ScoreMethod.Survivor, Options.currentMatchOptions.scoreMethod);
		Assert.False (Options.currentMatchOptions.levelHazardsOn [2] [1]);
		// The hazard next to the one turned off must still be on, so only the changed flag is
		// saved.
		Assert.True (Options.currentMatchOptions.levelHazardsOn [2] [0]);
	}

	[Fact]
	public void UnreadableOptionsGiveTheDefaults ()
	{
		string folder = TestHost.Fresh ();
		// A file that cannot be read as options must give the defaults rather than stop the
		// scene's start.
		File.WriteAllText (Path.Combine (folder, "options.dat"), "not options");
		MainScene (folder);
		Assert.Equal (GameManager.Language.NONE, Options.currentOptions.language);
		Assert.False (Options.currentMatchOptions.IsNotDefault ());
		Assert.Contains ("RESETTING THE OPTIONS", TestHost.screen.ToString ());
	}
}
