/*
 * Drives the game's start through the registered scene table and controller 1, reading what is
 * shown from the console writer. Each test begins on a fresh engine, most of them through ToTitle.
 * The quit test then starts scene 2 again on the same data folder to check that the saved files
 * are read back.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// The start as a player meets it: the splash, the first start's language, the title, the main
/// menu, and quitting with its save. Through the scene table and controller 1.
/// </summary>
public class StartTests
{
	[Fact]
	public void SplashLoadsTheMainScene ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (0);
		// The splash is still on scene 0 after eight seconds and has moved to scene 2 within
		// another second and a half.
		EngineHost.Run (8f);
		Assert.Equal (0, Application.loadedLevel);
		EngineHost.Run (1.5f);
		Assert.Equal (2, Application.loadedLevel);
		Assert.True (GameManager.gameManager);
		// Shown also fails the test if any exception was logged.
		string screen = Shown ();
		Assert.Contains ("Splash card 2", screen);
		Assert.Contains ("Loading", screen);
	}

	[Fact]
	public void FirstStartAsksTheLanguageThenTheTitleOpensTheMainMenu ()
	{
		ToTitle ();
		Assert.Equal (GameManager.Language.eng, Options.currentOptions.language);
		Assert.IsType<Menu3DPressStart> (Menu ());
		Assert.Contains ("Press Start", TestHost.screen.ToString ());
		Press ("A");
		Assert.IsType<Menu3DMain> (Menu ());
		Assert.Contains ("Quick Match", Shown ());
	}

	[Fact]
	public void MainMenuOpensTheLinkedMenuAndBComesBack ()
	{
		ToTitle ();
		Press ("A");
		Press ("Down");
		// Down moves the main menu's active link from the first entry to the second.
		Assert.Equal (1, Menu ().menuLinks.IndexOf (Menu ().activeLink));
		Press ("A");
		Assert.IsType<Menu3DMode> (Menu ());
		Assert.Contains ("Free for all", TestHost.screen.ToString ());
		Press ("B");
		Assert.IsType<Menu3DMain> (Menu ());
		// Called only for its check that no exception was logged.
		Shown ();
	}

	[Fact]
	public void QuittingSavesAndARestartReadsItBack ()
	{
		ToTitle ();
		// Kept before the restart, because the reload must read from this same folder.
		string folder = EngineHost.dataPath;
		Press ("A");
		MenuManager.menuManager.gameProgression.allStarUnlocked = true;
		AchievementManager.achievementManager.SetAchievement (3);
		Press ("Up");
		Press ("A");
		Assert.Contains ("Quit the game?", Shown ());
		Press ("A");
		Assert.True (EngineHost.quitRequested);
		foreach (string file in new[] { "options.dat", "progression.dat", "sba.dat" })
			Assert.True (File.Exists (Path.Combine (folder, file)), file);

		// The same start as MainScene in the options tests, on the folder the quit saved into.
		EngineHost.Reset ();
		EngineHost.dataPath = folder;
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Step ();
		Assert.Equal (GameManager.Language.eng, Options.currentOptions.language);
		Assert.IsType<Menu3DPressStart> (Menu ());
		Assert.True (MenuManager.menuManager.gameProgression.allStarUnlocked);
		Assert.True (AchievementManager.achievementManager.HasAchievement (3));
	}
}
