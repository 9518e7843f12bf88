/*
 * Runs a challenge that spawns an extra scaled-down character (the kid), dresses the challengers
 * in swimsuits and places three opponents, characters 2 to 4, that start frozen and are released
 * on a timer. The kid is parked at kidStart by an added AIMover and is sent toward kidEnd when
 * StartUp runs. In single-player, characters 0 and 1 get an AISingleplayer component at start, and
 * OnChallengeOver removes it. Achievement 0 comes from a catch, achievement 1 from a long shot,
 * and achievement 2 from a coroutine that polls crab counts. The kid field is set only in
 * DuringStartTransaction, so StartUp and OnChallengeDestroy depend on that call running first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeG04MatchBikers : BaseChallenge {
	
	/// <summary>
	/// Stays null until DuringStartTransaction runs, and StartUp and OnChallengeDestroy dereference
	/// it without a check.
	/// </summary>
	private PlayerMove kid;
    public Transform kidStart;
    public Transform kidEnd;

	public override void DuringStartTransaction(){

        base.DuringStartTransaction();

        
		kid = GameManager.gameManager.SpawnPlayer(7, true,2, 21, 1).GetComponent<PlayerMove>();

		kid.transform.position = kidStart.position;
        // The kid gets the story override and is taken out of the AI before the AIMover is
        // attached, and the AIMover becomes what sets its destination.
        kid.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
		
		kid.canUseBalls = false;
        kid.canBePushed = false;
        kid.RemoveFromAI();

        kid.EnablePlayerMove();

        kid.canRunEverywere = true;

        kid.gameObject.AddComponent<AIMover>();
        kid.GetComponent<AIMover>().moveToPos = kidStart;
        // The mover first targets kidStart, where the kid already stands, so the kid stays in
        // place until StartUp retargets it.
        kid.GetComponent<AIMover>().walk = false;

		kid.colorRing.SetActive(false);

		// Scales relative to the current size, so a scale of 1 becomes 0.8.
		kid.transform.localScale = kid.transform.localScale * 0.8f;
        
        if (GameManager.gameManager.singlePlayer) {
            
            GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayer>();
            GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayer>();
        }


        // Both the animated model and the ragdoll model get the swimsuit, so a challenger looks
        // the same in either state.
        for (int i = 0; i < challengee.Count; i++) {

            challengee[i].playerAnimator.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);
            challengee[i].ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(true, 0);
        }

	}

    public override void SetChallengeDifficulty(ChallengeDifficulty d) {
        base.SetChallengeDifficulty(d);
        // ALLSTAR uses difficulty entry 20 for the three opponents; every other level uses entry
        // 6.
        if (challengeDifficulty == BaseChallenge.ChallengeDifficulty.ALLSTAR) {

            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[20]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[20]);
            GameManager.gameManager.Characters[4].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[20]);
        } else {

            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[6]);
            GameManager.gameManager.Characters[3].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[6]);
            GameManager.gameManager.Characters[4].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[6]);
        }
    }

    public override void StartUp() {
        base.StartUp();

        kid.GetComponent<AIMover>().moveToPos = kidEnd;
        StartCoroutine(CrabsOnArchivement());
    }

    /// <summary>
    /// Checks every 0.3 seconds and stops after the first award. If no challenger reaches three
    /// crabs, it keeps looping for as long as the coroutine is alive.
    /// </summary>
    private IEnumerator CrabsOnArchivement() {
        bool archived = false;
        while (!archived) {
            yield return new WaitForSeconds(0.3f);
            for (int i = 0; i < challengee.Count; i++) {
                if (challengee[i].crabsList.Count >= 3) {
                    GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true);
                    archived = true;
                    // The break only leaves the for loop, and the while condition then ends the
                    // coroutine.
                    break;
                }
            }
        }
    }

    public override void PlaceCharacters() {

        GameManager.gameManager.Characters[0].transform.position = new Vector3(-12.9f, 0, -2.4f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(-3.7f, 0, 4.6f);

        GameManager.gameManager.Characters[2].transform.position = new Vector3(-2.25f, 0, 35.53f);
        GameManager.gameManager.Characters[3].transform.position = new Vector3(4.3f, 0, 38.82f);
        GameManager.gameManager.Characters[4].transform.position = new Vector3(20.2f, 0, -24.9f);

        // Opponents are frozen here and are released later by EnableAfter, which is started before
        // the base placement runs.
        GameManager.gameManager.Characters[2].playerMoveEnabled = false;
        GameManager.gameManager.Characters[3].playerMoveEnabled = false;
        GameManager.gameManager.Characters[4].playerMoveEnabled = false;

        GameManager.gameManager.Characters[2].canRunEverywere = true;
        GameManager.gameManager.Characters[3].canRunEverywere = true;
        GameManager.gameManager.Characters[4].canRunEverywere = true;

        StartCoroutine(EnableAfter());
        base.PlaceCharacters();


    }

    /// <summary>
    /// Timeline: at 1.5 seconds it sets moveToStartPos and enables the opponents with
    /// run-everywhere on, and at 3.0 seconds run-everywhere is switched off.
    /// </summary>
    private IEnumerator EnableAfter() {

        yield return new WaitForSeconds(1.5f);
        GameManager.gameManager.moveToStartPos = true;

        GameManager.gameManager.Characters[2].EnablePlayerMove();
        GameManager.gameManager.Characters[3].EnablePlayerMove();
        GameManager.gameManager.Characters[4].EnablePlayerMove();

        // Run-everywhere is set again right after EnablePlayerMove, on top of the value set during
        // placement.
        GameManager.gameManager.Characters[2].canRunEverywere = true;
        GameManager.gameManager.Characters[3].canRunEverywere = true;
        GameManager.gameManager.Characters[4].canRunEverywere = true;


        yield return new WaitForSeconds(1.5f);

        GameManager.gameManager.Characters[2].canRunEverywere = false;
        GameManager.gameManager.Characters[3].canRunEverywere = false;
        GameManager.gameManager.Characters[4].canRunEverywere = false;

    }

	public override void OnChallengeDestroy(){

        // The kid is not part of the regular setup, so it is destroyed here before the base
        // cleanup.
        kid.DestroyPlayer();
		base.OnChallengeDestroy ();
	}

    public override void B_PlayerCatch(PlayerMove player, BallScript ball) {

        // Counts only when a challenger catches a ball thrown by someone who is not a challenger.
        if (challengee.Contains(player)) {
            if (!challengee.Contains(ball.sender)) {

                GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true);
            }
        }
        base.B_PlayerCatch(player, ball);
    }

    public override void B_LongShot(PlayerMove player, int distance) {

        if (!challengee.Contains(player)) {
            // The check is inclusive, so a distance of 20 awards the achievement and 19 does not.
            // Only non-challengers qualify.
            if (distance >= 20) {

                GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true);
            }
        }
        base.B_LongShot(player, distance);
    }

    public override void OnChallengeOver() {

        base.OnChallengeOver();
        
        // Removes the AISingleplayer components that DuringStartTransaction added under the same
        // single-player condition.
        if (GameManager.gameManager.singlePlayer) {

            Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayer>());
            Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayer>());
        }
    }
}
