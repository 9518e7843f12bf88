using System.Linq;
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
	/// The arena's harassment that the eliminated player 1 turns his crosshair to player 2 and
	/// fires, steering it toward him where it is steered: the waxer, the swan, the land shark,
	/// the lightning, the cannon.
	/// </summary>
	[Theory]
	[InlineData (0, 0)]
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
		WaitFor (() => target.ragdoll || target.semiStunned, 10);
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
}
