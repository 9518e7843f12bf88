using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// A quick match as the console plays it: the setup menus, the start, rounds and their points,
/// match over and its replay, and the demo. Through the scene table and the controllers.
/// </summary>
public class QuickMatchTests
{
	static GameManager Game {
		get { return GameManager.gameManager; }
	}

	/// <summary>
	/// From the title to the team select (team mode) or the free-for-all select, with controller 1
	/// (in from the start) on the character it is shown.
	/// </summary>
	static void ToBotSelect (bool team)
	{
		ToTitle ();
		Press ("A", "Down", "A");
		if (!team)
			Press ("Down");
		Press ("A", "A", "A");
	}

	/// <summary>
	/// Adds a bot of the easiest difficulty through the pop-up, whose rows are its team (team
	/// mode), its difficulty and Add: in a team match the first press puts it on the next team
	/// (blue; the player is green). The pop-up opens again on Add, keeping the team.
	/// </summary>
	static void AddFirstBot (bool team)
	{
		Press ("X");
		if (team)
			Press ("A", "Down");
		Press ("Down", "A");
	}

	/// <summary>
	/// A team match on the Gym against bots on the blue team, up to the end of its countdown.
	/// </summary>
	static void StartMatch (int bots, int pointsToWin)
	{
		ToBotSelect (true);
		AddFirstBot (true);
		for (int i = 1; i < bots; i++)
			Press ("X", "A");
		Options.currentMatchOptions.pointsToWin = pointsToWin;
		Press ("A", "A");
		WaitForPlay ();
	}

	/// <summary>
	/// Frames until the game is so, half a minute at most.
	/// </summary>
	static void WaitFor (System.Func<bool> done)
	{
		for (int i = 0; i < 60 * 30 && !done (); i++)
			EngineHost.Step ();
		Assert.True (done ());
	}

	static void WaitForPlay ()
	{
		WaitFor (() => !Game.starting && !Game.roundEnded);
	}

	static void WaitForMatchOver ()
	{
		WaitFor (() => Menu () is Menu2DMatchOver);
	}

	static PlayerMove Human ()
	{
		return Game.Characters.First (c => c && !c.IsAI);
	}

	/// <summary>
	/// Eliminates the player as a ball would, and waits for the round's end and its points.
	/// </summary>
	static void Eliminate (params PlayerMove[] players)
	{
		foreach (PlayerMove player in players)
			if (!player.ragdoll)
				player.playerShoot.Die (player, null, false);
		EngineHost.Run (8f);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void SetupMenusLeadFromTheModeToTheLevelSelect (bool team)
	{
		ToBotSelect (team);
		Assert.Equal (team, Game.teamMode);
		// Alone, the player cannot go on.
		Press ("A");
		Assert.IsType (team ? typeof (Menu3DTeamSelect) : typeof (Menu3DFFASelect), Menu ());
		AddFirstBot (team);
		if (team) {
			// A click on a team moves the keyboard's player there, and only that.
			Menu ().PressLinkMouse (0, 0);
			Assert.Equal (0, ((Menu3DTeamSelect)Menu ()).characterTeam [0]);
			Menu ().PressLinkMouse (0, 1);
		}
		// Y picks the bot for removal and A removes it; the pop-up adds it again.
		Press ("Y", "A");
		Assert.Empty (team ? ((Menu3DTeamSelect)Menu ()).bots : ((Menu3DFFASelect)Menu ()).bots);
		Press ("X", "A", "A");
		Menu3DLevelSelect level = Assert.IsType<Menu3DLevelSelect> (Menu ());
		Assert.Single (team ? level.teamSelect.bots : level.ffaSelect.bots);
		if (team)
			Assert.Equal (new[] { 1, 2 }, level.teamSelect.characterTeam.Take (2));

		Assert.Contains ("Gym", Shown ());
		Press ("Right");
		Assert.Contains ("Roundabout", Shown ());
		Assert.Equal ("Roundabout.mp4", Game.mediaPlayer.m_VideoPath);
		Assert.True (Game.mediaPlayer.Control.IsPlaying ());
		Press ("Left", "Left");
		Assert.Equal (5, level.currentLevel);
		Assert.Contains ("Random", Shown ());
		Press ("X");
		Assert.IsType<Menu2DLevelOptions> (Menu ());
		Press ("B");
		Assert.Same (level, Menu ());
		Options.currentMatchOptions.pointsToWin = 3;
		Press ("Y");
		Assert.Equal (5, Options.currentMatchOptions.pointsToWin);
	}

	/// <summary>
	/// The countdown ends with each player where it starts and the player in control; then the
	/// bot plays.
	/// </summary>
	[Fact]
	public void CountdownEndsWithEveryPlayerAtItsStartAndTheHumanInControl ()
	{
		StartMatch (1, 5);
		Assert.Equal (0, Game.currentLevelInt);
		Assert.Equal (GameManager.GameMode.Match, Game.gameMode);
		PlayerMove human = Human ();
		PlayerMove bot = Game.Characters.Single (c => c && c.IsAI);
		Assert.Equal (1, human.playerTeam);
		Assert.Equal (2, bot.playerTeam);
		Assert.Same (AIDifficultyManager.instance.difficulties [0], bot.AIscript.difficulty);
		foreach (PlayerMove player in new[] { human, bot })
			Assert.InRange (Vector3.Distance (player.transform.position, player.teamPosition), 0f, 1f);
		Assert.False (human.AIOverwrite);
		string[] countdown = { "3", "2", "1", "GO!" };
		Assert.Equal (countdown, Shown ().Split ('\n').Select (line => line.Trim ()).Where (countdown.Contains).Distinct ());

		// The bot picks the ball up and throws until the idle player is out.
		WaitFor (() => human.ragdoll);
		Assert.Contains ("First Blood", Shown ());
	}

	/// <summary>
	/// Two bots beat the player twice: one point for the round under Winner, one per survivor
	/// under Survivor, which reaches the three points to win.
	/// </summary>
	[Fact]
	public void RoundsScoreByTheScoreMethodAndTheMatchEndsAtItsPoints ()
	{
		StartMatch (2, 3);
		Eliminate (Human ());
		// The round's end plays the level-end tune.
		Assert.Same (Game.musicManager.winAudio [0], Game.musicManager.transform.FindChild ("WinAudio1").GetComponent<AudioSource> ().clip);
		Assert.Equal (1, Game.currentLevel.playerScores [2].score);
		Assert.Equal (0, Game.currentLevel.playerScores [1].score);
		Assert.False (Game.gameWon);

		Options.currentMatchOptions.scoreMethod = Options.ScoreMethod.Survivor;
		WaitForPlay ();
		Eliminate (Human ());
		Assert.Equal (3, Game.currentLevel.playerScores [2].score);
		Assert.True (Game.gameWon);
		WaitForMatchOver ();
		Assert.Contains ("Rematch", Shown ());
		AchievementManager.achievementManager.SaveAchievements ();
		using (FileStream file = File.OpenRead (Path.Combine (EngineHost.dataPath, "sba.dat")))
			Assert.Equal (1, ((AchievementManager.AchievementData)new BinaryFormatter ().Deserialize (file)).matchesPlayed);
	}

	[Fact]
	public void RoundWithNobodyLeftIsADrawAndScoresNothing ()
	{
		StartMatch (1, 5);
		Eliminate (Game.Characters.Where (c => c).ToArray ());
		Assert.Contains ("DRAW", Shown ().ToUpperInvariant ());
		Assert.All (Game.currentLevel.playerScores, score => Assert.Equal (0, score.score));
		WaitForPlay ();
	}

	/// <summary>
	/// Rematch reloads the main scene and plays the same line-up on the same level; Next Level
	/// goes on to the next one.
	/// </summary>
	[Fact]
	public void RematchReplaysTheLineUpAndNextLevelTakesTheNext ()
	{
		StartMatch (1, 1);
		string[] lineUp = Game.Characters.Where (c => c).Select (c => c.character.characterName + c.playerTeam + c.IsAI).ToArray ();
		Eliminate (Human ());
		WaitForMatchOver ();
		Press ("A");
		WaitForPlay ();
		Assert.Equal (2, Application.loadedLevel);
		Assert.Equal (0, Game.currentLevelInt);
		Assert.Equal (lineUp, Game.Characters.Where (c => c).Select (c => c.character.characterName + c.playerTeam + c.IsAI));

		Eliminate (Human ());
		WaitForMatchOver ();
		Press ("Down", "A");
		WaitForPlay ();
		Assert.Equal (1, Game.currentLevelInt);
		Assert.Equal (lineUp, Game.Characters.Where (c => c).Select (c => c.character.characterName + c.playerTeam + c.IsAI));
	}

	[Fact]
	public void IdleTitleStartsAMatchOfBotsThatAButtonEnds ()
	{
		ToTitle ();
		EngineHost.Run (45f);
		Assert.True (Game.demoMode);
		Assert.Equal (GameManager.GameMode.Match, Game.gameMode);
		Assert.All (Game.Characters.Where (c => c), player => Assert.True (player.IsAI));
		Assert.InRange (Game.Characters.Count (c => c), 3, 6);
		Press ("A");
		EngineHost.Run (3f);
		Assert.False (Game.demoMode);
		Assert.IsType<Menu3DPressStart> (Menu ());
		Shown ();
	}
}
