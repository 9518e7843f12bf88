using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// Inside a match: the players' own moves, the harassments of the eliminated, the level hazards,
/// pause and the announcer. A match starts as a rematch does, from the replay the main scene
/// plays on loading, with the match options the level options would give.
/// </summary>
public class MatchPlayTests
{
	static GameManager Game {
		get { return GameManager.gameManager; }
	}

	/// <summary>
	/// A free-for-all on the level, each slot a human or a bot of the easiest kind, the match
	/// options set before it starts; up to the end of the countdown.
	/// </summary>
	static void Match (int level, bool[] bots, System.Action<Options.MatchOptions> options, int[] teams = null)
	{
		Fresh ();
		SceneTable.Register ();
		GameManager.replay = new GameManager.Replay { pointsToWin = 5, level = level, teamMode = teams != null };
		for (int i = 0; i < bots.Length; i++) {
			GameManager.replay.playerTeams.Add (teams != null ? teams [i] : i);
			GameManager.replay.playerCharacter.Add (i);
			GameManager.replay.playerAI.Add (bots [i]);
			GameManager.replay.playerAIDifficulty.Add (0);
		}
		EngineHost.LoadScene (2);
		EngineHost.Step ();
		options (Options.currentMatchOptions);
		EngineHost.Run (5f);
		WaitFor (() => !Game.starting);
	}

	static void WaitFor (System.Func<bool> done, float seconds = 30)
	{
		for (int i = 0; i < 60 * seconds && !done (); i++)
			EngineHost.Step ();
		Assert.True (done ());
	}

	static void Stick (int pad, string axis, float value)
	{
		Rewired.ReInput.players.GetPlayer (pad).SetAxis (axis, value);
	}

	/// <summary>
	/// Player 1's left stick toward a player, or let go.
	/// </summary>
	static void Toward (PlayerMove player, PlayerMove to)
	{
		Vector3 d = to ? (to.transform.position - player.transform.position).normalized : Vector3.zero;
		Stick (0, "LSH", d.x);
		Stick (0, "LSV", d.z);
	}

	/// <summary>
	/// The arena's harassment that the eliminated player 1 turns his crosshair to player 2 and
	/// fires, steering it toward him where it is steered: the streaker, the swan, the land shark,
	/// the lightning, the cannon.
	/// </summary>
	[Theory]
	[InlineData (0, 1)]
	[InlineData (1, 0)]
	[InlineData (2, 2)]
	[InlineData (3, 1)]
	[InlineData (4, 2)]
	public void EliminatedPlayersHarassmentSpawnsAndHitsAPlayer (int level, int harassment)
	{
		Match (level, new bool[3], options => {
			options.levelEventsOn [level] = new[] { 0, 1, 2 }.Select (i => i == harassment).ToArray ();
			options.levelHazardsOn [level] = new bool[options.levelHazardsOn [level].Length];
		});
		PlayerMove sender = Game.Characters [0], target = Game.Characters [1];
		sender.playerShoot.Die (sender, null, false);
		Vector3 at = target.transform.position.normalized;
		float angle = Mathf.Atan2 (-at.x, -at.z) * Mathf.Rad2Deg;
		Transform crosshair = sender.crossHair.transform;
		while (Mathf.Abs (Mathf.DeltaAngle (crosshair.eulerAngles.y, angle)) > 1) {
			Stick (0, "LSH", Mathf.Sign (Mathf.DeltaAngle (crosshair.eulerAngles.y, angle)));
			EngineHost.Step ();
		}
		Stick (0, "LSH", 0);
		EngineHost.Run (3f);
		Stick (0, "RT", 1);
		EngineHost.Run (0.2f);
		Stick (0, "RT", 0);
		GameInstance instance = Object.FindObjectOfType<GameInstance> ();
		Assert.Same (sender.gameObject, instance.sender);
		Assert.Equal (Game.hazardSpawnerObjs [0].GetComponent<InstanceSpawnScript> ().prefab.name + "(Clone)", instance.name);
		Stick (0, "LSH", -at.x);
		Stick (0, "LSV", -at.z);
		EngineHost.Run (0.8f);
		Stick (0, "LSH", 0);
		Stick (0, "LSV", 0);
		WaitFor (() => target.ragdoll || target.semiStunned || target.inStreaker, 10);
		Shown ();
	}

	/// <summary>
	/// In a team the first eliminated player sends the harassments; a bot's harassment is aimed
	/// at an opponent, and then the crosshair passes on to the next eliminated teammate.
	/// </summary>
	[Fact]
	public void BotsHarassmentAimsAtAnOpponentAndTheCrosshairPassesToTheNextTeammate ()
	{
		Match (1, new[] { true, true, false, false }, options => { }, new[] { 0, 0, 0, 1 });
		PlayerMove first = Game.Characters [0], second = Game.Characters [1];
		first.playerShoot.Die (first, null, false);
		second.playerShoot.Die (second, null, false);
		EngineHost.Step ();
		Assert.True (first.crossHair.GetComponent<CrosshairScript> ().currentActive);
		Assert.False (second.crossHair.GetComponent<CrosshairScript> ().currentActive);
		WaitFor (() => Object.FindObjectOfType<GameInstance> (), 10);
		GameInstance instance = Object.FindObjectOfType<GameInstance> ();
		Assert.True (instance.AI);
		Assert.Same (Game.Characters [3].gameObject, instance.AItarget);
		EngineHost.Step ();
		Assert.True (second.crossHair.GetComponent<CrosshairScript> ().currentActive);
		Shown ();
	}

	/// <summary>
	/// Start pauses: time stands and the level music is muffled; Start again goes on. Restart Match asks,
	/// and yes plays the match again from its countdown with the same players.
	/// </summary>
	[Fact]
	public void StartPausesAndResumesAndRestartMatchPlaysItAgain ()
	{
		Match (0, new[] { false, true }, options => { });
		AudioLowPassFilter muffle = Game.musicManager.transform.FindChild ("LevelAudio1").GetComponent<AudioLowPassFilter> ();
		Press ("Start");
		Assert.IsType<Menu2DPause> (Menu ());
		Assert.Equal (0, Time.timeScale);
		Assert.True (muffle.enabled);
		float time = Time.time;
		EngineHost.Run (1f);
		Assert.Equal (time, Time.time);
		Press ("Start");
		Assert.Equal (1, Time.timeScale);
		Assert.False (muffle.enabled);
		Assert.False (MenuManager.menuManager.IsMenuManagerActive ());

		Press ("Start", "Down", "A");
		Assert.Contains ("Restart Match?", Shown ());
		GameManager before = Game;
		Press ("A");
		WaitFor (() => Game != before && Game.gameMode == GameManager.GameMode.Match && !Game.starting);
		Assert.Equal (new[] { false, true }, Game.Characters.Where (c => c).Select (c => c.IsAI));
		Assert.Equal (0, Game.round);
		Shown ();
	}

	/// <summary>
	/// A player's stick toward a point till he is there, or for the time given.
	/// </summary>
	static void WalkTo (int pad, PlayerMove player, System.Func<Vector3> to, float near, float seconds = 10)
	{
		for (int i = 0; i < 60 * seconds && Vector3.Distance (player.transform.position, to ()) > near; i++) {
			Vector3 d = to () - player.transform.position;
			d.y = 0;
			Stick (pad, "LSH", d.normalized.x);
			Stick (pad, "LSV", d.normalized.z);
			EngineHost.Step ();
		}
		Stick (pad, "LSH", 0);
		Stick (pad, "LSV", 0);
	}

	/// <summary>
	/// Where the ball lies; once it is picked up, where the player stands.
	/// </summary>
	static System.Func<Vector3> Ball (PlayerMove player)
	{
		return () => Object.FindObjectOfType<BallScript> () ? Object.FindObjectOfType<BallScript> ().transform.position : player.transform.position;
	}

	/// <summary>
	/// The player throws the ball he holds at the other, charging with RT held while the right
	/// stick turns him to him.
	/// </summary>
	static void Throw (int pad, PlayerMove player, PlayerMove at)
	{
		Stick (pad, "RT", 1);
		for (int i = 0; i < 30; i++) {
			Vector3 d = (at.transform.position - player.transform.position).normalized;
			Stick (pad, "RSH", d.x);
			Stick (pad, "RSV", d.z);
			EngineHost.Step ();
		}
		foreach (string axis in new[] { "RT", "RSH", "RSV" })
			Stick (pad, axis, 0);
	}

	/// <summary>
	/// Player 1 gets to the ball first and throws it at the bot, which is out (one hit eliminates,
	/// as the Hit Stars option off says); he pushes player 2 away with RT, his hands free; player
	/// 2 throws the ball at him and he catches it, pressing LT as it comes. The achievements'
	/// counters keep the humans' throws, the elimination and the catch.
	/// </summary>
	[Fact]
	public void PlayerThrowsABallThatEliminatesABotPushesAndCatches ()
	{
		Match (0, new[] { false, false, true }, options => {
			options.hitStars = false;
			options.levelHazardsOn [0] [0] = false;
		});
		PlayerMove player = Game.Characters [0], other = Game.Characters [1], bot = Game.Characters [2];
		WaitFor (() => Object.FindObjectOfType<BallScript> (), 3);
		WalkTo (0, player, Ball (player), 0, 5);
		Assert.True (player.playerShoot.hasBall);
		Throw (0, player, bot);
		WaitFor (() => bot.ragdoll, 2);

		WalkTo (0, player, () => other.transform.position, 3);
		Vector3 before = other.transform.position;
		Stick (0, "RT", 1);
		EngineHost.Run (0.1f);
		Stick (0, "RT", 0);
		WaitFor (() => other.pushed, 1);
		EngineHost.Run (0.5f);
		Assert.InRange (Vector3.Distance (before, other.transform.position), 1f, 30f);

		WaitFor (() => Object.FindObjectOfType<BallScript> (), 3);
		WalkTo (1, other, Ball (other), 0);
		Assert.True (other.playerShoot.hasBall);
		WalkTo (0, player, () => -other.transform.position.normalized * 26, 1);
		Throw (1, other, player);
		WaitFor (() => {
			// LT as the ball is a fifth of a second away.
			Stick (0, "LT", Object.FindObjectsOfType<BallScript> ().Any (b => b.sender == other
				&& Vector3.Distance (b.transform.position, player.transform.position) < b.GetComponent<Rigidbody> ().velocity.magnitude * 0.2f) ? 1 : 0);
			return player.playerShoot.hasBall || player.ragdoll;
		}, 3);
		Stick (0, "LT", 0);
		Assert.False (player.ragdoll);
		Shown ();

		// The players' throws, the elimination and the catch are counted in the achievements' file.
		AchievementManager.achievementManager.SaveAchievements ();
		using (FileStream file = File.OpenRead (Path.Combine (EngineHost.dataPath, "sba.dat"))) {
			AchievementManager.AchievementData data = (AchievementManager.AchievementData)new BinaryFormatter ().Deserialize (file);
			Assert.Equal (new[] { 2, 1, 1 }, new[] { data.ballsThrown, data.eliminations, data.catches });
		}
	}

	/// <summary>
	/// Player 1 throws from across the arena and eliminates player 2: a long shot. Had the same
	/// ball gone on to eliminate player 3 (the announcer told of it, as the hit does), it would be
	/// a double.
	/// </summary>
	[Fact]
	public void LongShotAndDoubleAreAnnounced ()
	{
		Match (0, new bool[3], options => {
			options.hitStars = false;
			options.levelHazardsOn [0] [0] = false;
		});
		PlayerMove player = Game.Characters [0], first = Game.Characters [1], second = Game.Characters [2];
		WaitFor (() => Object.FindObjectOfType<BallScript> (), 3);
		WalkTo (0, player, Ball (player), 0, 5);
		WalkTo (0, player, () => -first.transform.position.normalized * 24, 1);
		Throw (0, player, first);
		WaitFor (() => first.ragdoll, 2);
		Assert.Contains ("Long Shot 1", Shown ());

		Assert.DoesNotContain ("Double", Shown ());
		Game.announcer.CheckShot (second, Object.FindObjectOfType<BallInfo> (), true);
		EngineHost.Step ();
		Assert.Contains ("Double", Shown ());
	}

	/// <summary>
	/// Each arena's hazards come as the level options switch them on: the Gym's snack cart, the
	/// Roundabout's bus, the Beach's crabs, the OilRig's crates, Hell's lava balls; switched off,
	/// none comes.
	/// </summary>
	[Theory]
	[InlineData (0, true)]
	[InlineData (1, true)]
	[InlineData (2, true)]
	[InlineData (3, true)]
	[InlineData (4, true)]
	[InlineData (0, false)]
	[InlineData (1, false)]
	[InlineData (2, false)]
	[InlineData (3, false)]
	[InlineData (4, false)]
	public void ArenasHazardsRunWhenOnAndStayAwayWhenOff (int level, bool on)
	{
		System.Type hazard = new[] { typeof (PoelsevognScript), typeof (PlayerEventAI), typeof (Crab), typeof (Box), typeof (FireBall) } [level];
		Match (level, new bool[2], options => {
			for (int i = 0; i < options.levelHazardsOn [level].Length; i++)
				options.levelHazardsOn [level] [i] = on;
		});
		Assert.All (Game.currentLevel.levelHazards, levelHazard => Assert.Equal (on, levelHazard.enabled));
		bool came = false;
		for (int i = 0; i < 60 * 15 && !came; i++) {
			EngineHost.Step ();
			came = Object.FindObjectsOfType (hazard).Any (found => ((Component)found).gameObject.activeInHierarchy);
		}
		Assert.Equal (on, came);
		Shown ();
	}
}
