using System.IO;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// The front end's other jobs through the main scene and controller 1: the options panels and
/// their save, the controls help, the music, the debug menu and the character table tool.
/// </summary>
public class OptionsMenuTests
{
	static AudioSource Music (string source)
	{
		return GameManager.gameManager.musicManager.transform.FindChild (source).GetComponent<AudioSource> ();
	}

	/// <summary>
	/// Each panel of the options menu changes its option; a new resolution goes back by itself
	/// unless A keeps it; the language restarts the main scene, which reads every option back
	/// (the language falling back to English) and starts the screen as it was left.
	/// </summary>
	[Fact]
	public void OptionsPanelsChangeTheirOptionsAndTheRestartReadsThemBack ()
	{
		ToTitle ();
		string folder = EngineHost.dataPath;
		Press ("A", "Down", "Down", "A");
		Press ("A", "A", "B");
		Assert.False (Options.currentOptions.rumble);

		Press ("Down", "A", "A", "A", "Right", "A", "A", "Right", "A", "B");
		Assert.Equal (0.11111f, Options.currentOptions.sound_Music);
		Assert.Equal (0.11111f, Music ("MenuAudio1").volume);
		Assert.Equal (0.11111f, Options.currentOptions.sound_Effects);
		// The slider sound of the press on Dialog played at the effects volume set before it.
		Assert.Equal (0.11111f, MenuManager.menuManager.s_Slider.GetAudioSource ().volume);
		Assert.Equal (0f, Options.currentOptions.sound_Dialog);

		Press ("Down", "A", "A", "Down", "A");
		Assert.Equal (1, Options.currentOptions.qualityLevel);
		Press ("Down", "Down", "A", "Up", "Right", "A");
		Assert.Equal (0.99f, Options.currentOptions.cameraZoom);
		Assert.False (Screen.fullScreen);
		Press ("Up", "A", "Down", "A");
		Assert.Equal (1600, Screen.width);
		Assert.Contains ("Keep resolution? 10", TestHost.screen.ToString ());
		EngineHost.Run (9f);
		Assert.Equal (1920, Screen.width);
		Press ("A", "Down", "Down", "A", "A");
		Assert.Equal (1280, Screen.width);
		EngineHost.Run (9f);
		Assert.Equal (1280, Screen.width);
		Press ("B");
		Assert.Equal (0, PlayerPrefs.GetInt ("Screenmanager Is Fullscreen mode"));

		Press ("Down", "A", "Right", "A");
		EngineHost.Run (3f);
		Assert.Contains ("Could not find deu language file - Set to english", Shown ());
		Assert.IsType<Menu3DPressStart> (Menu ());
		Assert.Equal (GameManager.Language.deu, Options.currentOptions.language);
		Assert.False (Options.currentOptions.rumble);
		Assert.Equal (0.11111f, Options.currentOptions.sound_Effects);
		Assert.Equal (1, Options.currentOptions.qualityLevel);
		Assert.Equal (0.99f, CameraAspectRatio.zoomValue);

		EngineHost.Reset ();
		EngineHost.dataPath = folder;
		Assert.False (Screen.fullScreen);
		Assert.Equal (1280, Screen.width);
	}

	/// <summary>
	/// An entry of the controls menu (How To Play on the main menu) opens its help: its tip and its
	/// looping video; Back closes the help, and Back again leaves the menu and stops the video.
	/// </summary>
	[Fact]
	public void ControlsEntryShowsItsTipAndPlaysItsVideoUntilBack ()
	{
		ToTitle ();
		Press ("A", "Up", "Up", "A", "Down", "A");
		Menu2DControls controls = Assert.IsType<Menu2DControls> (Menu ());
		Assert.Equal (LanguageManager.languageManager.controlTips [1], controls.tutorialText.text);
		Assert.Contains ("Control tip 2", TestHost.screen.ToString ());
		RenderHeads.Media.AVProVideo.MediaPlayer video = GameManager.gameManager.mediaPlayer;
		Assert.Equal (GameTipManager.gameTipManager.helpTipList [1].path, video.m_VideoPath);
		Assert.True (video.Control.IsPlaying ());
		Press ("B");
		Assert.False (controls.helpMenu.activeSelf);
		Press ("B");
		Assert.IsType<Menu3DMain> (Menu ());
		Assert.False (video.Control.IsPlaying ());
		Shown ();
	}

	/// <summary>
	/// The menu music plays on the title; a quick match against a bot fades it out for the level's
	/// music, which the pause menu turns down to a third behind its filters.
	/// </summary>
	[Fact]
	public void MusicFollowsTheTitleTheMatchAndThePause ()
	{
		ToTitle ();
		MusicManager music = GameManager.gameManager.musicManager;
		Assert.True (Music ("MenuAudio1").isPlaying);
		Assert.Same (music.menuMusic [0], Music ("MenuAudio1").clip);
		Press ("A", "Down", "A", "A", "A", "A", "A", "X", "A", "Down", "Down", "A", "A", "A");
		EngineHost.Run (5f);
		Assert.Equal (GameManager.GameMode.Match, GameManager.gameManager.gameMode);
		Assert.False (Music ("MenuAudio1").isPlaying);
		Assert.True (Music ("LevelAudio1").isPlaying);
		Assert.Same (music.currentLevel [0], Music ("LevelAudio1").clip);
		Press ("Start");
		Assert.IsType<Menu2DPause> (Menu ());
		Assert.Equal (1f / 3, Music ("LevelAudio1").volume);
		Assert.True (Music ("LevelAudio1").GetComponent<AudioLowPassFilter> ().enabled);
		Shown ();
	}

	/// <summary>
	/// The debug menu's "Unlock all Characters" does nothing while the menu is off, and opens every
	/// slot of the character grid once it is on.
	/// </summary>
	[Fact]
	public void DebugMenuUnlocksEveryCharacter ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Run (1f);
		GUI.Click ("Unlock all Characters");
		EngineHost.Step ();
		Assert.Contains (false, MenuManager.menuManager.gameProgression.unlocks);
		GameManager.gameManager.debugMenu = true;
		GUI.Click ("Unlock all Characters");
		EngineHost.Step ();
		Assert.All (MenuManager.menuManager.gameProgression.unlocks, Assert.True);
		Shown ();
	}

	/// <summary>
	/// The character table SaveXML writes under the data path's Resources comes back through
	/// Resources.Load with LoadXML, its textures found again by their place in the texture table.
	/// </summary>
	[Fact]
	public void CharacterTableWrittenBySaveXMLIsReadBackByLoadXML ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		PlayerPublic players = PlayerPublic.playerPublic;
		// Two of the scene's blank textures stand for a character's clothes.
		Texture2D clothes = GameManager.gameManager.playerCircle, team = GameManager.gameManager.blackFade;
		players.characters [2].uniqueClothes = clothes;
		players.characters [2].teamClothes [1] = team;
		players.characters [2].headYOffset = 0.5f;
		players.FindAllTextures ();
		players.SaveXML ();
		players.characters [2].characterName = "Renamed";
		players.LoadXML ();
		File.Delete (Application.dataPath + "/Resources/TESTXML.xml");
		Assert.Equal (57, players.characters.Count);
		Assert.Equal ("Character 3", players.characters [2].characterName);
		Assert.Equal (0.5f, players.characters [2].headYOffset);
		Assert.Same (clothes, players.characters [2].uniqueClothes);
		Assert.Equal (new[] { team }, players.characters [2].teamClothes);
		Assert.False (players.characters [5].locked);
		Assert.True (players.characters [6].locked);
	}
}
