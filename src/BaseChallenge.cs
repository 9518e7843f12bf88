using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BaseChallenge : MonoBehaviour {


	public bool canDie;
	public bool canBeStunned;

	private float progress;
	public bool challengeEnded;
	public bool succeded;

	public List <Objective> objectives = new List<Objective>();
	public bool announceComplete = false;

	public List <PlayerMove> challengee = new List <PlayerMove>();
	public PlayerMove winningCharacter;
	
	public float startTime;
	public bool ball = true;
	
	private ChallengeManager challengeManager;
	public int pickups;

	[HideInInspector]
	public int playLevel = -1;
	[HideInInspector]
	public List <HazardActivation> levelHazardsEnable = new List<HazardActivation>();
	[HideInInspector]
	public List <HazardActivation> randomPlayerHazards = new List<HazardActivation>();
	[HideInInspector]
	public float randomPlayerHazardsInterval = 10;
	[HideInInspector]
	public List <int> randomHazardsIndex = new List<int>();
	[HideInInspector]
	public float decreasePrBotDeath = 0;
	private int botDeath = 0;

	[Serializable]
	public class HazardActivation {
		public bool active = false;
		public bool activateAfter = false;
		public int afterRound = 0;
	}
	[Serializable]
	public class Objective{
		public bool archived = true;
	}
	

	
	public bool changeMusic = true;
	public int characterUnlock = -1;
	

	public SpecialPlayer special;
	public bool showTip;
	public int tipIndex;
	public int tipShowerIndex;
	public string healthBarIcon = string.Empty;
	public Color healthBarColor;

	public bool canRestart = true;

	/// <summary>
	/// The challenge difficulty. CASUAL results in only time limit being checked for the "Defeat the Challenge" trophy. PROFESSIONAL results in completing challenges with Casual
	/// difficulty or above. ALLSTAR results in completing challenges with difficulties of Professional or above;
	/// </summary>
	public ChallengeDifficulty challengeDifficulty; 

	/// <summary>
	/// CASUAL is 0 and ALLSTAR follows PROFESSIONAL as 2, so the values rise with difficulty and
	/// NOTSET sits below them all.
	/// </summary>
	public enum ChallengeDifficulty {CASUAL, NOTSET = -1, PROFESSIONAL = 1, ALLSTAR};

	public ChallengeManager.StartType startType;

	public virtual void InstantiateChallenge(ChallengeManager cm, ChallengeManager.StartType setStartType) {
		// Records the start time, stores the manager before any later step needs it, and applies
		// the story difficulty before StartUp runs.
		startTime = Time.time;
		challengeManager = cm;
		startType = setStartType;
		SetChallengeDifficulty(GameManager.gameManager.storyDifficulty);
		StartUp();
	}

	public virtual void SetChallengeDifficulty(ChallengeDifficulty d) {
		challengeDifficulty = d;
	}

	public PlayerMove GetRandomAlivePlayer() {
		List<PlayerMove> alivePlayers = new List <PlayerMove>();
		for (int i = 0; i < challengee.Count; i++) {
			// Players who are currently ragdolled are left out; null is returned when every
			// challengee is down.
			if (!challengee[i].ragdoll)
				alivePlayers.Add(challengee[i]);
		}
		if (alivePlayers.Count > 0)
			return alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Count)];
		else
			return null;

	}


	public void UpdateHazards () {
		// Stopped by name before the index list is rebuilt, so at most one hazard loop runs at a
		// time.
		StopCoroutine("SendInRandomHazards");
		botDeath = 0;
		randomHazardsIndex = new List<int>();
		for (int i = 0; i < randomPlayerHazards.Count; i++) {
			if (randomPlayerHazards[i].active) {
				if (randomPlayerHazards[i].activateAfter) {
					// A hazard with activateAfter is only enabled once the first player's score
					// has reached afterRound.
					if (GameManager.gameManager.currentLevel.playerScores[0].score >= randomPlayerHazards[i].afterRound)
						randomHazardsIndex.Add(i);
				}
				else 
					randomHazardsIndex.Add(i);
			}
		}
		if (randomHazardsIndex.Count > 0)
			StartCoroutine("SendInRandomHazards");


		// levelHazardsEnable is indexed by the level's hazard index, so it needs at least as many
		// entries as the level has hazards.
		for (int i = 0; i < GameManager.gameManager.currentLevel.levelHazards.Count; i++) {
			if (levelHazardsEnable[i].active) {
				if (levelHazardsEnable[i].activateAfter) {
					if (GameManager.gameManager.currentLevel.playerScores[0].score >= levelHazardsEnable[i].afterRound) {
						GameManager.gameManager.currentLevel.levelHazards[i].enabled = true;
					}
					else GameManager.gameManager.currentLevel.levelHazards[i].enabled = false;
				}
				else {
					GameManager.gameManager.currentLevel.levelHazards[i].enabled = true;
				}
			} else 
				GameManager.gameManager.currentLevel.levelHazards[i].enabled = false;

		}
	}

	public void BotDie () {
		if (randomPlayerHazardsInterval - (botDeath + 1) * decreasePrBotDeath > 0)
			botDeath++;
	}



	IEnumerator SendInRandomHazards () {
		while (true) {
			// The interval shrinks with each bot death; with 10 seconds, a decrease of 2 and 3
			// deaths, the wait is 4 seconds.
			yield return new WaitForSeconds(randomPlayerHazardsInterval - botDeath * decreasePrBotDeath);
			// No hazard is sent while the round is starting or after it has ended, but the timer
			// keeps running.
			if (!GameManager.gameManager.starting && !GameManager.gameManager.roundEnded)
				GameManager.gameManager.InstantiatePlayerHazard(UnityEngine.Random.Range(0f, 360f), randomHazardsIndex[UnityEngine.Random.Range(0, randomHazardsIndex.Count)], GameManager.gameManager.Characters[0], false, true);
		}
	}

	public virtual void StartUp () {

		for (int i = 0; i < challengee.Count; i++) {
			challengee[i].EnablePlayerMove();
		}

		if (GameManager.gameManager.gameMode == GameManager.GameMode.Challenge)
			GameManager.gameManager.ballmanager.ToggleBallSpawn(ball);


	}
	public virtual void DuringStartTransaction () {
		CameraScript.cameraScript.ResetCameraPosition();
	}


	public virtual void EvaluateChallenge () {

	}

	//Evaluates text information at the end of the challenge
	public virtual string EndString () {
		return string.Empty;
	}


	//Progress shows how far the player has come in completing the challenge
	public void SetProgress (float newProgress) {
		// Once the challenge has ended, progress is frozen, which keeps EndChallenge from being
		// triggered twice.
		if (challengeEnded)
			return;

		//Clamps progress value
		progress = Mathf.Clamp01(newProgress);

		//Ends challenge if progress is 100%
		if (progress == 1)
			EndChallenge(true);
	}
	//Adds amount of progress. use negative number to get backwards
	public void AddProgress (float addProgress)	{
		if (challengeEnded)
			return;

		//Clamps progress value
		progress = Mathf.Clamp01(progress + addProgress);

		//Ends challenge if progress is 100%
		if (progress == 1)
			EndChallenge(true);
	}
	//Returns progress
	public float GetProgress () {
		return progress;
	}
	//Ends challenge with an endsFunction statement to the challenge manager
	public void EndChallenge (bool succes) {
		//Sets succeded bool. true means player completed challenge - false means player failed challenge
		succeded = succes;
		//Sets bool to say the challenge have ended
		challengeEnded = true;
		//Sends off function
		challengeManager.EndChallenge(0);
		OnChallengeOver();
		if (GameManager.gameManager.musicManager)
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
	}
	//Update function, we don't want to use regular update but this, and only this to handle the single player challenge.
	public void ChallengeFixedUpdate () {
		EvaluateChallenge();

	}
	//Called well after the challenge has ended
	public virtual void OnChallengeDestroy () {

	}

	//Called right after challenge have ended
	public virtual void OnChallengeOver () {
	}

	//Character placement event
	public virtual void PlaceCharacters () {
		//Places players
		for (int i = 0; i < challengee.Count; i++) {
			// Movement is turned off while players are placed; StartUp turns it back on.
			challengee[i].playerMoveEnabled = false;
		}
	} 
	public virtual void B_RoundEnded () {}
	public virtual void B_SpecialPlayerKilled (PlayerMove specialplayer, GameObject ball) {}
	public virtual void B_SpecialPlayerHit (PlayerMove specialplayer) {}

	/// <summary>
	/// Gets called when ball hits something
	/// </summary>
	/// <param name="ball">Ball.</param>
	public virtual void B_Hit (BallScript ball, GameObject obj) {}

	public virtual void B_Pass (PlayerMove player, BallScript ball) {}
	public virtual void B_PlayerPushAndKill (PlayerMove player) {}
	public virtual void B_PlayerKilled (PlayerMove player, GameObject ball) {}
	public virtual void B_PlayerSetStunned (PlayerMove player) {}
	public virtual void B_PlayerRevived (PlayerMove player) {}
	public virtual void B_PlayerHit (PlayerMove player, BallScript ball) {} 
	public virtual void B_PlayerCatch (PlayerMove player, BallScript ball) {}
	public virtual void B_MissHit (PlayerMove player) {}
	public virtual void B_AddPoints (GameObject obj) {}
	public virtual void B_DoubleHit (PlayerMove player) {}
	public virtual void B_LongShot (PlayerMove player, int distance) {}
	public virtual void B_BananaShot (PlayerMove player, int distance, PlayerMove caster) {}
	public virtual void B_KilledByChallenge (PlayerMove player) {}
	public virtual void B_AutoAimed (PlayerMove player, BallScript ball) {}
	public virtual void B_RoundEnded (PlayerMove winner) {}
	public virtual void B_DestroyStunBall (BallScript ball) {}
	public virtual void B_BoxExplote (Vector3 position) {}
	public virtual void B_DestroyStalag () {}

}
