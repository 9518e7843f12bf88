/*
 * Runs a Story as a linear list of events. StartStory resets the index and calls NextStoryEvent,
 * which handles the event at currentStoryEventIndex according to its type. Instant events (team
 * mode, direct level change, bot removal, added players) advance the index themselves and schedule
 * the next step through WaitForNextEvent. Dialogs, challenges, matches and level-change
 * transitions start an Evaluate coroutine that polls the relevant manager before advancing. A
 * failed challenge leaves the index unchanged, so the same event starts again. When the index
 * passes the last event, the story is torn down and the menu returns to the chapter list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour {
	public enum StoryState {Inactive, Challenge, Game, Dialog, Special};

	public Story currentStory;
	public Story.StoryEvent currentStoryEvent;
	/// <summary>
	/// Index of the event in progress. It is advanced only just before NextStoryEvent is scheduled
	/// again.
	/// </summary>
	private int currentStoryEventIndex;

	public bool StoryInProgress;
	public List<Story> stories; 

	public Story.StoryEvent GetCurrentEventStory() {
		if (currentStory)
			return currentStory.storyEvents[currentStoryEventIndex];
		return null;
	}

	public int IndexOfCurrentStory() {
		if (currentStory)
			return stories.IndexOf(currentStory);
		// Returns -1 when no story is running.
		return -1;
	}

	/// <summary>
	/// Respawns the players listed in the event two places behind the current index, using the same
	/// slot and team rules as the AddPlayer branch of NextStoryEvent. This happens only when that
	/// event is AddPlayer and sits at index 1 or later.
	/// </summary>
	public void ReAddBots() {
		if (currentStoryEventIndex - 2 > 0 && currentStory.storyEvents[currentStoryEventIndex - 2].eventType == Story.StoryEventType.AddPlayer) {
			List<PlayerMove> storyPlayers = new List<PlayerMove>();
			for (int j = 0; j < currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers.Count; j++) {
				int playerTeam = currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers[j].playerTeam;
				if (GameManager.gameManager.teamMode)
					playerTeam = Mathf.Clamp(currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers[j].playerTeam, 0, 2);

				// SpawnPlayer receives a 1-based slot. For example, if the first null entry in
				// Characters is at index 2, the slot is 3. If there is no null entry, the player
				// is skipped.
				int placeInd = -1;
				for (int j2 = 0; j2 < GameManager.gameManager.Characters.Count; j2++) {
					if (GameManager.gameManager.Characters[j2] == null) {
						placeInd = j2 + 1;
						break;
					}
				}
				if (placeInd != -1)
					storyPlayers.Add(GameManager.gameManager.SpawnPlayer(placeInd, currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers[j].AI, playerTeam, currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers[j].playerHead, currentStory.storyEvents[currentStoryEventIndex - 2].addPlayers[j].playerAIdiff).GetComponent<PlayerMove>());
			}
		}
	}

	public void StartStory(Story story, bool forceStartTransaction = false) {
		if (StoryInProgress) {
			Debug.LogError("STORY ALREADY STARTED");
			return;
		}

		currentStory = story;
		currentStoryEventIndex = 0;
		StoryInProgress = true;

		// Finds the first SetLevel event marked for an immediate change and rewrites it to use the
		// transaction screen instead: specialEventBool false routes it to ShowChangeLevel,
		// specialEventInt2 becomes 3 and specialEventBool3 becomes true. The edit is made in place
		// on the Story's event objects.
		if (forceStartTransaction) {
			for (int i = 0; i < story.storyEvents.Count; i++) {
				if (story.storyEvents[i].eventType == Story.StoryEventType.Special && story.storyEvents[i].specialEvent == Story.SpecialEventType.SetLevel && story.storyEvents[i].specialEventBool) {
					story.storyEvents[i].specialEventInt2 = 3;
					story.storyEvents[i].specialEventBool = false;
					story.storyEvents[i].specialEventBool3 = true;
					break;
				}
			}
		}

		if (GameManager.gameManager.musicManager) {
			GameManager.gameManager.musicManager.LevelMusicFadeOut();
			GameManager.gameManager.musicManager.MenuMusicFadeTo(0, 0, 0.75f);
			GameManager.gameManager.musicManager.StopLevelEnd();
		}


		NextStoryEvent();
	}

	IEnumerator WaitForNextEvent(float wait) {
		yield return new WaitForSeconds(wait);
		NextStoryEvent();
	}

	/// <summary>
	/// returnTo is the story's index in stories, and the value 10 shows the credits instead of the
	/// return-to-chapter screen. The screen is shown only when startTransaction is set. In either
	/// case the coroutine waits for any transaction to finish before disabling the game camera and
	/// switching to the chapter menu.
	/// </summary>
	IEnumerator ReturnToChapter(int returnTo, bool startTransaction) {
		if (startTransaction) {
			yield return new WaitForSeconds(0.3f);

			if (returnTo == 10)
				GameManager.gameManager.transactionManager.ShowCredits();
			else
				GameManager.gameManager.transactionManager.ShowReturnToChapter();

			yield return new WaitForSeconds(0.1f);
		}

		while (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
			yield return 0;
		}

		CameraScript.cameraScript.gameObject.SetActive(false);
		MenuManager.menuManager.SetMenuManager(true, false, false, true);
		MenuManager.menuManager.StartReturnToChapters(returnTo);
	}

	void NextStoryEvent() {
		// At the end of the list, only a story whose last event is a Dialog shows the transition
		// screen. The check reads the previous event, so it needs a non-empty event list.
		if (currentStoryEventIndex >= currentStory.storyEvents.Count) {
			int storyInd = stories.IndexOf(currentStory);
			// storyInd is read before currentStory is cleared below, and the coroutine keeps that
			// value.
			StartCoroutine(ReturnToChapter(storyInd, currentStory.storyEvents[currentStoryEventIndex-1].eventType == Story.StoryEventType.Dialog));

			StoryInProgress = false;
			currentStory = null;
			GameManager.gameManager.RemoveAllAI();
			GameManager.gameManager.RemoveStoryPlayers();
			CameraScript.cameraScript.ResetCameraPosition();
			GameManager.gameManager.transactionManager.customTeamNames = new List<string>();
			return;
		}
		Story.StoryEvent currentEvent = currentStory.storyEvents[currentStoryEventIndex];
		currentStoryEvent = currentEvent;


		if (currentEvent.eventType == Story.StoryEventType.Dialog) {
			GameManager.gameManager.dialogManager.StartCutsceneDialog(currentEvent.dialogName, currentEvent.dialogObj);
			StartCoroutine(EvaluateDialog());
	    }
	    else if (currentEvent.eventType == Story.StoryEventType.Challenge) {
			List<PlayerMove> storyPlayers = new List<PlayerMove>();

			if (currentEvent.specialEventBool4 && GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.DialogMusicFadeOut();
			
			//Ragdolls quick fix
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i].ragdoll)
					GameManager.gameManager.Characters[i].StopRagdoll();
			}


			// The first two Characters entries are passed as the story players whether or not they
			// are filled.
			storyPlayers.Add(GameManager.gameManager.Characters[0]);
			storyPlayers.Add(GameManager.gameManager.Characters[1]);

			GameManager.gameManager.challengeManager.StartChallenge(currentEvent.challengePrefab, stories.IndexOf(currentStory), storyPlayers, GameManager.GameMode.Challenge);
			StartCoroutine(EvaluateChallenge());
	    }
	    else if (currentEvent.eventType == Story.StoryEventType.Game) {
			if (currentEvent.specialEventBool4 && GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.DialogMusicFadeOut();


			//Ragdolls quick fix
			List<PlayerMove> storyPlayers = new List<PlayerMove>();
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters[i] && GameManager.gameManager.Characters[i].ragdoll)
					GameManager.gameManager.Characters[i].StopRagdoll();
			}


			storyPlayers.Add(GameManager.gameManager.Characters[0]);
			storyPlayers.Add(GameManager.gameManager.Characters[1]);

			// Apart from the music and ragdoll steps they share, this branch differs from
			// Challenge only in passing GameMode.Match.
			GameManager.gameManager.challengeManager.StartChallenge(currentEvent.challengePrefab, stories.IndexOf(currentStory), storyPlayers, GameManager.GameMode.Match);
			StartCoroutine(EvaluateChallenge());
	    }
	    else if (currentEvent.eventType == Story.StoryEventType.Special) {
			if (currentEvent.specialEvent == Story.SpecialEventType.SetTeamMode) {
				GameManager.gameManager.SetTeamMode(true);
				currentStoryEventIndex++;
				StartCoroutine(WaitForNextEvent(0.1f));
			} else if (currentEvent.specialEvent == Story.SpecialEventType.SetFreeForAll) {
				GameManager.gameManager.SetTeamMode(false);
				currentStoryEventIndex++;
				StartCoroutine(WaitForNextEvent(0.1f));
			} else if (currentEvent.specialEvent == Story.SpecialEventType.PlayChallenge) {
				GameManager.gameManager.PlayChallenge();
				currentStoryEventIndex++;
				StartCoroutine(WaitForNextEvent(2f));
			} else if (currentEvent.specialEvent == Story.SpecialEventType.SetLevel) {
				// specialEventBool true changes the level directly. specialEventInt is 1-based, so
				// a value of 3 loads level 2.
				if (currentEvent.specialEventBool) {
					StartCoroutine(GameManager.gameManager.ChangeLevel(currentEvent.specialEventInt-1));
					currentStoryEventIndex++;
					StartCoroutine(WaitForNextEvent(0.2f));
				} else {
					// EvaluateChangeLevel waits 0.5 s before polling, which gives
					// ShowChangeLevel's transaction time to begin. Without that delay the poll
					// could see no transaction and advance at once.
					StartCoroutine(EvaluateChangeLevel());
					GameManager.gameManager.transactionManager.ShowChangeLevel(currentEvent.specialEventInt-1, currentEvent.dialogObj, currentEvent.specialEventBool3, currentEvent.specialEventBool4);
				}
			} else if (currentEvent.specialEvent == Story.SpecialEventType.RemoveAllBots) {
				GameManager.gameManager.RemoveAllAI();
				currentStoryEventIndex++;
				StartCoroutine(WaitForNextEvent(0.1f));
			} else if (currentEvent.specialEvent == Story.SpecialEventType.ToMainMenu) {
				// This branch neither advances the index nor schedules another event.
				GameManager.gameManager.RestartToMain();
			}
		} else if (currentEvent.eventType == Story.StoryEventType.AddPlayer) {
			List<PlayerMove> storyPlayers = new List<PlayerMove>();

			for (int i = 0; i < currentEvent.addPlayers.Count; i++) {
				int playerTeam = currentEvent.addPlayers[i].playerTeam;
				if (GameManager.gameManager.teamMode)
					playerTeam = Mathf.Clamp(currentEvent.addPlayers[i].playerTeam, 0, 2);

				int placeInd = -1;
				for (int j2 = 0; j2 < GameManager.gameManager.Characters.Count; j2++) {
					if (GameManager.gameManager.Characters[j2] == null) {
						placeInd = j2 + 1;
						break;
					}
				}
				if (placeInd != -1)
					storyPlayers.Add(GameManager.gameManager.SpawnPlayer(placeInd, currentEvent.addPlayers[i].AI, playerTeam, currentEvent.addPlayers[i].playerHead, currentEvent.addPlayers[i].playerAIdiff).GetComponent<PlayerMove>());
			}

			float wait = 0.1f;
			if (currentEvent.sendInBots) {
				GameManager.gameManager.SendPlayersInd(true, storyPlayers, true);
				// Bots that are sent in get 1 s plus 1 s per listed player; for example, three
				// players wait 4 s.
				wait = 1f + 1f * currentEvent.addPlayers.Count;
			}

			currentStoryEventIndex++;
			StartCoroutine(WaitForNextEvent(wait));
		}
	}

	/// <summary>
	/// Sets allStarUnlocked and unlocks achievements 33 up to 33 + storyDifficulty. For example, a
	/// difficulty value of 2 unlocks 33, 34 and 35.
	/// </summary>
	public void GetGameCompleteAchievements() {
		MenuManager.menuManager.gameProgression.allStarUnlocked = true;
		for (int i = 0; i < (int)GameManager.gameManager.storyDifficulty+1; i++) {
			AchievementManager.achievementManager.SetAchievement(33 + i);
		}
	}

	/// <summary>
	/// The 1 s delay comes before polling dialogActive, so the dialog has time to become active
	/// first.
	/// </summary>
	IEnumerator EvaluateDialog() {
		yield return new WaitForSeconds(1f);

		while (GameManager.gameManager.dialogManager.dialogActive) {
			yield return 0;
		}

		currentStoryEventIndex++;
		StartCoroutine(WaitForNextEvent(0));
	}
	IEnumerator EvaluateChallenge() {
		yield return new WaitForSeconds(1f);
		while (GameManager.gameManager.challengeManager.IsChallengeInProgress()) {
			yield return 0;
		}

		// On success the index advances, the level's dialog music starts, and the next event
		// follows any transaction after 0.5 s. On failure the index stays where it is, so the same
		// challenge restarts after 0.2 s.
		if (GameManager.gameManager.challengeManager.challengeSucceded) {
			currentStoryEventIndex++;

			if (GameManager.gameManager.musicManager)
				GameManager.gameManager.musicManager.PlayDialogMusic(GameManager.gameManager.currentLevelInt);

			while (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
				yield return 0;
			}

		}

		StartCoroutine(WaitForNextEvent(GameManager.gameManager.challengeManager.challengeSucceded ? 0.5f : 0.2f));
	}
	/// <summary>
	/// Polls gameWon instead of the challenge manager, then advances once any transaction has
	/// finished.
	/// </summary>
	IEnumerator EvaluateGame() {
		yield return new WaitForSeconds(1f);
		while (!GameManager.gameManager.gameWon) {
			yield return 0;
		}

		currentStoryEventIndex++;

		while (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
			yield return 0;
		}

		StartCoroutine(WaitForNextEvent(0.5f));
	}

	IEnumerator EvaluateChangeLevel() {
		yield return new WaitForSeconds(0.5f);

		while (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
			yield return 0;
		}

		currentStoryEventIndex++;
		StartCoroutine(WaitForNextEvent(0.5f));
	}
}
