using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The arenas as the main scene loads them: the menu arena at start-up, and each arena loaded
/// through GameManager.ChangeLevel with the match options' hazards. Through the scene table.
/// </summary>
public class ArenaTests
{
	static readonly Type[] arenas = { typeof (Level_Gym), typeof (Level_Roundabout), typeof (Level_Beach), typeof (Level_OilRig), typeof (Level_Hell) };

	static GameManager MainScene ()
	{
		TestHost.Fresh ();
		SceneTable.Register ();
		EngineHost.LoadScene (2);
		EngineHost.Run (3f);
		return GameManager.gameManager;
	}

	static void ChangeLevel (GameManager game, int level)
	{
		game.StartCoroutine (game.ChangeLevel (level));
		EngineHost.Run (2f);
	}

	/// <summary>
	/// The arena is the only level there is, and it is the current one.
	/// </summary>
	static void AssertCurrent (GameManager game, int level)
	{
		Assert.Equal (level, game.currentLevelInt);
		Assert.IsType (arenas [level], game.currentLevel);
		Assert.Same (game.currentLevel, Assert.Single (UnityEngine.Object.FindObjectsOfType<Level> ()));
	}

	[Fact]
	public void MainSceneStartsAMenuArenaPlaysMenuMusicAndAsksForSignIn ()
	{
		GameManager game = MainScene ();
		Assert.InRange (game.currentLevelInt, 0, 2);
		AssertCurrent (game, game.currentLevelInt);
		AudioSource menuMusic = game.musicManager.transform.FindChild ("MenuAudio1").GetComponent<AudioSource> ();
		Assert.True (menuMusic.isPlaying);
		Assert.Same (game.musicManager.menuMusic [0], menuMusic.clip);
		string screen = TestHost.screen.ToString ();
		Assert.Contains ("DID THE USER SIGN IN!? False", screen);
		Assert.DoesNotContain ("Exception", screen);
	}

	/// <summary>
	/// Each arena replaces the menu arena, its hazards and the harassments spawned as the match
	/// options say; the menu arenas then run a minute under the menus, the others a few seconds.
	/// </summary>
	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	[InlineData (2)]
	[InlineData (3)]
	[InlineData (4)]
	public void ArenaLoadsAsTheCurrentLevelWithTheMatchOptionsHazards (int level)
	{
		GameManager game = MainScene ();
		// ChangeLevel keeps an arena that is loaded already.
		if (game.currentLevelInt == level)
			ChangeLevel (game, (level + 1) % 5);
		bool[] hazardsOn = Options.currentMatchOptions.levelHazardsOn [level];
		hazardsOn [hazardsOn.Length - 1] = false;
		Options.currentMatchOptions.levelEventsOn [level] [0] = false;
		ChangeLevel (game, level);
		AssertCurrent (game, level);
		Assert.Equal (hazardsOn, game.currentLevel.levelHazards.ConvertAll (hazard => hazard.enabled));
		Assert.Equal (2, game.hazardSpawnerObjs.Count);
		EngineHost.Run (level < 3 ? 60f : 5f);
		Assert.Same (game.currentLevel, Assert.Single (UnityEngine.Object.FindObjectsOfType<Level> ()));
		Assert.DoesNotContain ("Exception", TestHost.screen.ToString ());
	}
}
