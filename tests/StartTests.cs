using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as a player meets it: the splash, the first start's language, the title, the main
/// menu, and quitting with its save. Through the scene table and controller 1.
/// </summary>
public class StartTests
{
	/// <summary>
	/// The main scene on a fresh engine; the first start asks for a language, and A picks
	/// English, which restarts the scene on the title.
	/// </summary>
	internal static void ToTitle ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Run (2f);
		Press ("A");
		EngineHost.Run (3f);
	}

	/// <summary>
	/// Each button pressed in turn on controller 1, half a second apart; directions on the stick.
	/// </summary>
	internal static void Press (params string[] buttons)
	{
		Rewired.Player pad = Rewired.ReInput.players.GetPlayer (0);
		foreach (string button in buttons) {
			string axis = button == "Up" || button == "Down" ? "LSV" : button == "Left" || button == "Right" ? "LSH" : null;
			if (axis != null)
				pad.SetAxis (axis, button == "Up" || button == "Right" ? 1f : -1f);
			else
				pad.SetButton (button, true);
			EngineHost.Run (0.1f);
			if (axis != null)
				pad.SetAxis (axis, 0f);
			else
				pad.SetButton (button, false);
			EngineHost.Run (0.5f);
		}
	}

	/// <summary>
	/// What was shown, with no exception logged on the way.
	/// </summary>
	internal static string Screen ()
	{
		string screen = TestHost.screen.ToString ();
		Assert.DoesNotContain ("Exception", screen);
		return screen;
	}

	internal static MenuObj Menu ()
	{
		return MenuManager.menuManager.GetActiveMenu ();
	}

	[Fact]
	public void SplashLoadsTheMainScene ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (0);
		EngineHost.Run (8f);
		Assert.Equal (0, Application.loadedLevel);
		EngineHost.Run (1.5f);
		Assert.Equal (2, Application.loadedLevel);
		Assert.True (GameManager.gameManager);
		string screen = Screen ();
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
		Assert.Contains ("Quick Match", Screen ());
	}

	[Fact]
	public void MainMenuOpensTheLinkedMenuAndBComesBack ()
	{
		ToTitle ();
		Press ("A");
		Press ("Down");
		Assert.Equal (1, Menu ().menuLinks.IndexOf (Menu ().activeLink));
		Press ("A");
		Assert.IsType<Menu3DMode> (Menu ());
		Assert.Contains ("Free for all", TestHost.screen.ToString ());
		Press ("B");
		Assert.IsType<Menu3DMain> (Menu ());
		Screen ();
	}

	[Fact]
	public void QuittingSavesAndARestartReadsItBack ()
	{
		ToTitle ();
		string folder = EngineHost.dataPath;
		Press ("A");
		MenuManager.menuManager.gameProgression.allStarUnlocked = true;
		AchievementManager.achievementManager.SetAchievement (3);
		Press ("Up");
		Press ("A");
		Assert.Contains ("Quit the game?", Screen ());
		Press ("A");
		Assert.True (EngineHost.quitRequested);
		foreach (string file in new[] { "options.dat", "progression.dat", "sba.dat" })
			Assert.True (File.Exists (Path.Combine (folder, file)), file);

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
