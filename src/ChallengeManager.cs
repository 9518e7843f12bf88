using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using tk2dRuntime.TileMap;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs one challenge at a time as a child object. StartChallenge, RestartChallenge and
/// EndChallenge drive it, and DisableChallengeManager deactivates this object when it is done.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
	public enum StartType
	{
		NONE,
		RETRY,
		RESTART
	}

	public Color hitColor = Color.red;

	public BaseChallenge currentChallenge;
	/// <summary>
	/// Holds achievement indices that arrive while a pop-up is showing. StartChallenge recreates
	/// it, so ShowAchievement must not run before the first start.
	/// </summary>
	private Queue<int> arcievementQueue;

	private bool showingArchievement;
	/// <summary>
	/// The health bar's resting position. Show slides it up from 8 units lower, and hide tweens it
	/// 5 units below this.
	/// </summary>
	private Vector3 healthObjPos = new Vector3(-9.26f, -6.22f, 1.192951f);

	public Camera progressCamera;
	public GameObject healthObj;
	public GameObject achievementObj;
	public GameObject helperObj;
	public TutorialControls tutorialControls;

	public tk2dTextMesh helperObjText;
	public tk2dTextMesh healthObjText1;
	public tk2dTextMesh healthObjText2;
	public tk2dSlicedSprite healthBar;
	public tk2dSprite healthBarObj;
	public tk2dSprite healthBarIcon;


	public bool challengeSucceded = true;
	private bool challengeInProgress;
	private float health = 100f;

	public int currentChallengeIndex;
	private GameObject currentChallengePrefab;
	//Sound
	public SoundScript s_PopIn;
	public SoundScript s_PopOut;
	public SoundScript s_Achievement;
	//SinglePlayer
	public GameObject singleplayerAICollider;

	//Achievements
	public List<bool> gotAchievement = new List<bool>();
	public List<bool> lostAchievement = new List<bool>();


	//Challenge Start already in progress?
	public bool IsChallengeInProgress()
	{
		return challengeInProgress;
	}

	/// <summary>
	/// Starts hidden and disabled, so FixedUpdate and the coroutines run only after StartChallenge
	/// reactivates the object.
	/// </summary>
	private void Start() {
		helperObj.SetActive(false);
		DisableChallengeManager();
	}

	/// <summary>
	/// The width follows health × 3.3, so 100 health gives 330, the full width set in
	/// ShowHealthBar. Each step closes 10% of the remaining gap.
	/// </summary>
	private void FixedUpdate()
	{
		//Health Bar lerp
		healthBar.dimensions = new Vector2(Mathf.Lerp(healthBar.dimensions.x, health * 3.3f, 0.1f), 40);

		//Activate current Challenge
		if (currentChallenge && currentChallenge.enabled && currentChallenge.gameObject.activeInHierarchy)
		{
			// A challenge is ticked from here instead of its own FixedUpdate, and only while it is
			// enabled and active. RestartAfter disables it to stop the ticks.
			currentChallenge.ChallengeFixedUpdate();
		}
	}


	//Singleplayer: Token to indicate AI turn
	public void EnableSingleplayerIndicator(bool set) {
		// Only single player has an AI-turn token, so the call does nothing in other modes.
		if (!GameManager.gameManager.singlePlayer) {
			return;
		}
		if (set) {
			// Scale is zeroed before activation so the pop tween grows from nothing instead of
			// flashing at full size.
			GameManager.gameManager.singlePlayerIndicator.transform.localScale = Vector3.zero;
			GameManager.gameManager.singlePlayerIndicator.SetActive(true);
			GameManager.gameManager.SingleplayerIndicatorPop();
		}
		else {
			// Stops a running pop so it cannot fight the shrink tween. It is stopped by name, so
			// it only works if the pop was started by that string.
			GameManager.gameManager.StopCoroutine("SingleplayerIndicatorPopIenumerator");
			LeanTween.scale(GameManager.gameManager.singlePlayerIndicator, Vector3.zero, 0.5f).setIgnoreTimeScale(true);
		}
	}

	//Skip the running challenge
	public void SkipChallenge()
	{
		// An in-game story dialog would otherwise stay on screen over the skipped challenge.
		if (GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.InGame)
		{
			GameManager.gameManager.dialogManager.SkipStory();
		}

		if (GameManager.gameManager.gameMode == GameManager.GameMode.Match)
		{
			// In a match, one point ends the game. Indices 0 and 1 are the main characters, so
			// killing every other living character hands them the round.
			GameManager.gameManager.pointsToWin = 1;
			for (int p = 2; p < GameManager.gameManager.Characters.Count; p++)
			{
				if (GameManager.gameManager.Characters[p] && !GameManager.gameManager.Characters[p].ragdoll)
				{
					GameManager.gameManager.Characters[p].playerShoot.Die(GameManager.gameManager.Characters[p], gameObject, true, PlayerMove.KillSound.NONE);
				}
			}
		}
		else if (GameManager.gameManager.gameMode == GameManager.GameMode.Challenge)
		{
			// The challenge is marked won before progress is set to 1, so whatever reacts to full
			// progress sees a success.
			currentChallenge.succeded = true;
			currentChallenge.SetProgress(1f);
		}
	}


	#region Achievements

	/// <summary>
	/// Each challenge owns three achievement slots, so the saved id is currentChallengeIndex * 3 +
	/// index. For example, challenge 4, slot 2 is id 14. Achievements already saved are never
	/// changed, and an unchanged state is ignored.
	/// </summary>
	public void SetChallengeAchievement(int index, bool set = true, bool show = true)
	{
		if (!MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].HasAchievement(currentChallengeIndex * 3 + index) 
            && currentChallenge.objectives[index].archived != set)
        {
			// These flags are only ever set here and reset per challenge, so both can be true when
			// an objective is won and lost again.
			if (set)
			{
				gotAchievement[index] = true;
			}
			else
			{
				lostAchievement[index] = true;
			}

			currentChallenge.objectives[index].archived = set;

			if (show)
			{
				ShowAchievement(index);
			}
		}
	}
	#endregion

	#region Challenge HUD
	public void ShowHealthBar()
	{
		healthBarObj.color = currentChallenge.healthBarColor;
		// Entry 9 of the challenge's language list is the health bar label. Both text meshes get
		// it, and only the second is tinted.
		healthObjText1.text = LanguageManager.languageManager.GetChallengeList(currentChallengeIndex)[9];
		healthObjText2.text = LanguageManager.languageManager.GetChallengeList(currentChallengeIndex)[9];
		healthObjText2.color = currentChallenge.healthBarColor;

		healthBarIcon.SetSprite(currentChallenge.healthBarIcon);
		health = 100;
		// Health and width jump straight to full so the lerp in FixedUpdate does not animate from
		// the previous challenge's value.
		healthBar.dimensions = new Vector2(330f, 40f);
		healthBar.GetComponent<Renderer>().enabled = true;

		healthObj.transform.localPosition = healthObjPos - new Vector3(0, 8, 0);

		LeanTween.moveLocal(healthObj, healthObjPos, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);
	}

	public void UpdateHealthBarIcon(string icon)
	{
		healthBarIcon.SetSprite(icon);
	}

	public void ShowAchievement(int index) {
		// Only one pop-up is shown at a time. The rest wait in the queue and are shown in arrival
		// order.
		if (!showingArchievement) {
			StartCoroutine(MoveArchivementIn(index));
		}
		else {
			arcievementQueue.Enqueue(index);
		}
	}

	//Lerp First PArt (Background and Sign)
	IEnumerator MoveArchivementIn(int index) {
		// A pop-up is skipped during a screen transaction or outside a challenge. In that case
		// showingArchievement stays false and queued items are not drained here.
		if (!GameManager.gameManager.transactionManager.isTransactionInProgress() && IsChallengeInProgress()) {
			showingArchievement = true;
			LeanTween.cancel(achievementObj);

			achievementObj.transform.localPosition = new Vector3(0, 4, 0);

			// Language entries 4 to 6 hold the names of achievement slots 0 to 2.
			string name = LanguageManager.languageManager.GetChallengeList(currentChallengeIndex)[index + 4];

			// A value of -1 means the slot has no single-player-specific name.
			if (GameManager.gameManager.singlePlayer && LanguageManager.languageManager.singlePlayerUniqueAchievements[currentChallengeIndex * 3 + index] != -1) {
				name = LanguageManager.languageManager.singlePlayerChallengeList[LanguageManager.languageManager.singlePlayerUniqueAchievements[currentChallengeIndex * 3 + index]][1];
			}

			//text
			achievementObj.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = name;

			//Stara geladen?
			achievementObj.transform.GetChild(4).GetComponent<Renderer>().enabled = !currentChallenge.objectives[index].archived;

			LeanTween.moveLocal(achievementObj, new Vector3(0, 0, 0), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);
			s_Achievement.PlaySound(0.3f, false);

			Transform flower = achievementObj.transform.GetChild(3);
			float timer = 0f;
			// The pop-up stays about 3 seconds, and the flower spins 2° per physics step only
			// while the objective is achieved.
			while (timer < 3f) {
				if (currentChallenge.objectives[index].archived) {
					flower.localEulerAngles += new Vector3(0, 0, 2);
				}
				yield return new WaitForFixedUpdate();
				timer += Time.deltaTime;
			}

			LeanTween.moveLocal(achievementObj, new Vector3(0, 4, 0), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);

			yield return new WaitForSeconds(0.5f);

			showingArchievement = false;

			if (arcievementQueue.Count > 0) {
				// Chaining here drains the queue one pop-up at a time.
				ShowAchievement(arcievementQueue.Dequeue());
			}
		}

		yield return 0;
    }
    #endregion

    //Controller Hints
    public void ShowHelperObj(string text, TutorialControls.ControllerType helperType)
	{
		helperObj.SetActive(true);
		s_PopIn.PlaySound();

		tutorialControls.UpdateTutorialControls(text, helperType);
		
		helperObjText.text = text;
		// Cancels a running hide tween so its completion callback cannot deactivate a helper that
		// was just shown.
		LeanTween.cancel(helperObj);
		LeanTween.moveLocal(helperObj, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);
	}
	
	public void HideHelperObj()
	{
		s_PopOut.PlaySound();
		LeanTween.cancel(helperObj);
		LeanTween.moveLocal(helperObj, new Vector3(0, -6, 0), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo).setOnComplete(DisableHelperObj);
		
	}

	private void DisableHelperObj()
	{
		helperObj.SetActive(false);
	}

	//Healthbar
	public void SetHealthBar(float newHealth)
	{
		// Blinking only on an actual change avoids restarting the flash every frame with the same
		// value.
		if (newHealth != health)
		{
			health = newHealth;
			// It is started and stopped by name so a new hit restarts the blink instead of
			// overlapping it.
			StopCoroutine("BlinkHealthBar");
			StartCoroutine("BlinkHealthBar");
		}
	}

    private IEnumerator BlinkHealthBar()
    {
        Color startColor = healthBar.color;

        LeanTween.scale(healthObj, Vector3.one * 2, 0.05f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        float timer = 0;
        Color changeColor;
        // First 0.05 s: the bar tints from its current color to hitColor while the object pops to
        // scale 2.
        while (timer < 0.05)
        {
            float progress = Math.Max(0f, Math.Min(1f, timer / 0.05f));
            changeColor = Color.Lerp(startColor, hitColor, progress);
            healthBar.color = changeColor;

            yield return 0;

            timer += Time.deltaTime;
        }

        yield return new WaitForFixedUpdate();

        LeanTween.scale(healthObj, Vector3.one * 1.75f, 0.15f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);

        timer = 0;

        // Next 0.15 s: the bar fades from hitColor to white and the scale settles to 1.75.
        while (timer < 0.15)
        {
            float progress = Math.Max(0f, Math.Min(1f, timer / 0.15f));
            changeColor = Color.Lerp(hitColor, Color.white, progress);
            healthBar.color = changeColor;

            yield return 0;

            timer += Time.deltaTime;
        }

        // The bar is hidden only after the blink, so a killing hit is still seen flashing.
        if (health < 0.01f)
        {
            healthBar.GetComponent<Renderer>().enabled = false;
        }

    }


    //Challenge Manage
    public void StartChallenge(GameObject challengePrefab, int challengeIndex, List<PlayerMove> challengee, GameManager.GameMode gameMode = GameManager.GameMode.Challenge, StartType startType = StartType.NONE)
    {
		// A second start is ignored while one runs. Only RETRY or RESTART may replace it.
		if (challengeInProgress && startType == StartType.NONE) {
            return;
        }

        if (!challengePrefab)
        {
            Debug.LogError("CHALLENGE NO CHALLENGE");
            return;
        }

        progressCamera.enabled = true;
		currentChallengePrefab = challengePrefab;
        // Dialoguer global float 0 carries the challenge index for dialog branching.
        Dialoguer.SetGlobalFloat(0, challengeIndex);
        currentChallengeIndex = challengeIndex;
        GameManager.gameManager.currentLevel.ResetLevel();

        //Create player names for the scoreboard
        GameManager.gameManager.transactionManager.customTeamNames = new List<string>();

        // Challenge 11 uses a layout with the two main characters on separate teams, each with a
        // blank partner. The others pair them against two names taken from language entry 8.
        if (currentChallengeIndex != 11)
        {
            GameManager.gameManager.transactionManager.customTeamNames.Add("Björn");
            GameManager.gameManager.transactionManager.customTeamNames.Add("Jerome");

			string firstName = LanguageManager.languageManager.GetChallengeList(GameManager.gameManager.challengeManager.currentChallengeIndex)[8];
			string secondName = string.Empty;
			// Entry 8 may hold two names split by '#'. Without it, the second name stays empty.
			if (firstName.Contains("#"))
			{
				string[] names = firstName.Split('#');
				firstName = names[0];
				secondName = names[1];
			}

			GameManager.gameManager.transactionManager.customTeamNames.Add(firstName);
			GameManager.gameManager.transactionManager.customTeamNames.Add(secondName);
        }
        else
        {
			GameManager.gameManager.transactionManager.customTeamNames.Add("Björn");
			GameManager.gameManager.transactionManager.customTeamNames.Add(" ");
			GameManager.gameManager.transactionManager.customTeamNames.Add("Jerome");
			GameManager.gameManager.transactionManager.customTeamNames.Add(" ");
		}
        //Clear achiements
        arcievementQueue = new Queue<int>();
        gotAchievement = new List<bool>();
        lostAchievement = new List<bool>();
        for (int x = 0; x < 3; x++)
        {
            gotAchievement.Add(false);
            lostAchievement.Add(false);
        }

        //Music
        if (challengePrefab.GetComponent<BaseChallenge>().changeMusic && GameManager.gameManager.musicManager)
        {
            // Challenge 9 switches to final boss music before the level track is reset and
            // replayed.
            if (currentChallengeIndex == 9)
            {
                GameManager.gameManager.musicManager.ToggleFinalBossMusic(true);
            }
            GameManager.gameManager.musicManager.ResetLevelMusic();
			GameManager.gameManager.musicManager.PlayLevelMusic(GameManager.gameManager.currentLevelInt + 1);
		}



        //Reset Players
        for (int x = 0; x < challengee.Count; x++)
        {
            if (challengee[x].ragdoll)
            {
                challengee[x].StopRagdoll();
            }
        }

        //Start Challenge
        GameManager.gameManager.gameMode = gameMode;
        gameObject.SetActive(true);

        // Spawned at the origin. It is parented to this manager further down, so its children are
        // destroyed with it.
        currentChallenge = (Instantiate(challengePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject).GetComponent<BaseChallenge>();

        //Remove ball if holding
        for (int p = 0; p < GameManager.gameManager.Characters.Count; p++)
        {
            if (GameManager.gameManager.Characters[p] && GameManager.gameManager.Characters[p].playerShoot.hasBall)
            {
                GameManager.gameManager.Characters[p].playerShoot.RemoveBall();
            }
        }
        
        //Reset Challenge and Gamestates
        
        if (gameMode == GameManager.GameMode.Challenge)
        {
            GameManager.gameManager.moveToStartPos = false;
            GameManager.gameManager.ballKills = currentChallenge.canDie;
        }

        // Holds the game in its between-rounds state. EnableAfterTransaction clears starting for
        // Challenge mode only.
        GameManager.gameManager.roundEnded = true;
        GameManager.gameManager.starting = true;
        GameManager.gameManager.gameWon = false;

		GameManager.gameManager.ballmanager.ResetBalls();

        currentChallenge.challengee = new List<PlayerMove>();
        // Null entries are skipped, so the challenge list can be shorter than the one passed in.
        if (challengee.Count > 0)
        {
            for (int x = 0; x < challengee.Count; x++)
            {
                if (challengee[x])
                {
                    currentChallenge.challengee.Add(challengee[x]);

                    challengee[x].canBeStunned = currentChallenge.canBeStunned;
                }
            }
        }


        currentChallenge.transform.parent = transform;

        // Set before the transaction coroutines run, so achievements shown during setup are
        // accepted.
        challengeInProgress = true;

        if (currentChallenge.special)
        {
            StartCoroutine(ChallengeSpecialTransaction(startType));
        }
        else
        {
            StartCoroutine(ChallengeBattleTransaction(startType));
        }

        if (GameManager.gameManager.storyManager.currentStoryEvent.eventType == Story.StoryEventType.Game)
        {
            GameManager.gameManager.PlayPriritix(GameManager.gameManager.storyManager.currentStoryEvent.pointsToWin, -1);
        }

		//Enable Challenge
		StartCoroutine(EnableAfterTransaction());
	}

    //Enable Challenge after transaction
    IEnumerator EnableAfterTransaction() {
        // Uses unscaled time so the delays still pass if the game is paused or slowed.
        float timer = 0f;
        while (timer < 1f) {
            yield return 0;
            timer += Time.unscaledDeltaTime;
        }

        while (GameManager.gameManager.transactionManager.isTransactionInProgress()) {
            yield return new WaitForSeconds(0.1f);
        }

        if (GameManager.gameManager.gameMode == GameManager.GameMode.Challenge) {
            GameManager.gameManager.starting = false;
        }

        timer = 0f;
        while (timer < 1f) {
            yield return 0;
            timer += Time.unscaledDeltaTime;
        }

        // The AI-turn token appears one second after the transaction ends.
        EnableSingleplayerIndicator(true);
	}

    //Challenge with scoreboard in center of the stage (Final challenge)
    private IEnumerator ChallengeSpecialTransaction(StartType startType)
    {
        // The challenge stays inactive until the transaction covers the screen. It is then
        // activated and characters are placed out of sight.
        currentChallenge.gameObject.SetActive(false);

        GameManager.gameManager.transactionManager.ShowChallenge(currentChallenge);

        while (!GameManager.gameManager.transactionManager.isTransactionMidway())
        {
            yield return 0;
        }

        currentChallenge.gameObject.SetActive(true);
        currentChallenge.DuringStartTransaction();
        currentChallenge.PlaceCharacters();

        while (GameManager.gameManager.transactionManager.isTransactionInProgress())
        {
            yield return 0;
        }

        // Started only after the transaction has fully finished.
        currentChallenge.InstantiateChallenge(this, startType);
        
        if (currentChallenge.healthBarIcon != string.Empty)
        {
            ShowHealthBar();
        }
    }

    //Normal Challenge that places players back in the field or rather challenge placement
    private IEnumerator ChallengeBattleTransaction(StartType startType)
    {
        currentChallenge.gameObject.SetActive(false);


        // Waits 0.5 s, presumably for a transaction triggered elsewhere, since this path does not
        // start one.
        float timer = 0f;
        while (timer < 0.5f)
        {
            yield return 0;
            timer += Time.unscaledDeltaTime;
        }

        while (!GameManager.gameManager.transactionManager.isTransactionMidway())
        {
            yield return 0;
        }

        currentChallenge.gameObject.SetActive(true);
        currentChallenge.DuringStartTransaction();
        currentChallenge.PlaceCharacters();

        while (GameManager.gameManager.transactionManager.isTransactionInProgress())
        {
            yield return 0;
        }

        currentChallenge.InstantiateChallenge(this, startType);

        if (currentChallenge.healthBarIcon != string.Empty)
        {
            ShowHealthBar();
        }
    }
	#region End Challenge

	//Stop Challenge there
	public void EndChallenge(int points = 0)
    {
        StartCoroutine(EndChallengeWait(points));
        
        if (GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.InGame)
        {
            GameManager.gameManager.dialogManager.SkipStory();
        }
    }

    //End Challenge
    private IEnumerator EndChallengeWait(int points)
    {
        LeanTween.moveLocal(healthObj, healthObjPos - new Vector3(0, 5, 0), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);
        EnableSingleplayerIndicator(false);

        // On a win the challenge is torn down. On a failure it is only hidden, with
        // currentChallenge kept so a restart can destroy and recreate it.
        if (currentChallenge.succeded)
        {
            if (currentChallenge.announceComplete && currentChallenge.challengee.Count > 0)
            {
                if (GameManager.gameManager.gameMode == GameManager.GameMode.Match)
                {
                    // Defaults to the first challengee when no winningCharacter is set. The Count
                    // check above keeps this index in range.
                    PlayerMove winner = currentChallenge.challengee[0];
                    if (currentChallenge.winningCharacter)
                    {
                        winner = currentChallenge.winningCharacter;
                    }

                    GameManager.gameManager.transactionManager.ShowPoints(winner, points, currentChallenge);
                }
                else
                {
                    if(GameManager.gameManager.musicManager)
                    {
                        GameManager.gameManager.musicManager.PlayLevelEnd(1);
                    }

                    GameManager.gameManager.transactionManager.ShowChallengeWin(currentChallenge);
                    
                }

                ChangeStars();

                while (!GameManager.gameManager.transactionManager.isTransactionMidway())
                {
                    yield return 0;
                }

                if (GameManager.gameManager.gameMode == GameManager.GameMode.Match)
                {
                    currentChallenge.OnChallengeOver();
                }

                // It is hidden at the transaction's midpoint, while the screen is covered.
                currentChallenge.gameObject.SetActive(false);

                while (GameManager.gameManager.transactionManager.isTransactionInProgress())
                {
                    yield return 0;
                }
            }

            challengeSucceded = currentChallenge.succeded;

            currentChallenge.OnChallengeDestroy();

            //Reset Balls
            GameManager.gameManager.ballmanager.ToggleBallSpawn(false);
			GameManager.gameManager.ballmanager.ResetBalls();
            Destroy(currentChallenge.gameObject);
            currentChallenge = null;

            yield return new WaitForSeconds(0.2f);
            
            DisableChallengeManager();
        }
        else
        {
            //If you failed
            if (currentChallenge.announceComplete && currentChallenge.challengee.Count > 0)
            {
                GameManager.gameManager.transactionManager.ShowChallengeFailed(currentChallenge);
                while (!GameManager.gameManager.transactionManager.isTransactionMidway())
                {
                    yield return 0;
                }

                currentChallenge.gameObject.SetActive(false);

                while (GameManager.gameManager.transactionManager.isTransactionInProgress())
                {
                    yield return 0;
                }
            }
        }
    }


    //Restart Challenge
    public void RestartChallenge(StartType startType, float waitToDestroy = 0)
    {
        StartCoroutine(RestartAfter(startType, waitToDestroy));
    }

    private IEnumerator RestartAfter(StartType startType, float waitToDestroy = 0)
    {
        //End Challenge 
        GameManager.gameManager.starting = true;
        // Disabling stops the FixedUpdate ticks, and StopAllCoroutines halts its own routines
        // before the story is rebuilt.
        currentChallenge.enabled = false;
        currentChallenge.StopAllCoroutines();

        if (GameManager.gameManager.dialogManager.dialogActive && GameManager.gameManager.dialogManager.dialogType == DialogManager.DialogType.InGame)
        {
            GameManager.gameManager.dialogManager.SkipStory();
        }

        float timer = 0f;
        while (timer < 0.1f) {
            yield return 0;
            timer += Time.unscaledDeltaTime;
        }

        currentChallenge.OnChallengeDestroy();
        // waitToDestroy delays only the object's destruction. OnChallengeDestroy runs right away.
        Destroy(currentChallenge.gameObject, waitToDestroy);

        GameManager.gameManager.RemoveAllAI();

        GameManager.gameManager.RemoveStoryPlayers();
        GameManager.gameManager.StartStory(-1, !GameManager.gameManager.singlePlayer, true);
        GameManager.gameManager.storyManager.ReAddBots();
        
        //Challenge Startup Teams should always be the 2 main characters
        List<PlayerMove> challengeeList = new List<PlayerMove>();
        // Assumes at least two characters after StartStory rebuilds the story.
        challengeeList.Add(GameManager.gameManager.Characters[0]);
        challengeeList.Add(GameManager.gameManager.Characters[1]);

        GameManager.gameManager.ResetRunin();
        
        GameManager.gameManager.ballmanager.ToggleBallSpawn(false);
        GameManager.gameManager.ballmanager.ResetBalls();

        //Remove helper
        currentChallenge = null;
        HideHelperObj();
        LeanTween.moveLocal(healthObj, healthObjPos - new Vector3(0, 5, 0), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutExpo);

        // Reuses the saved prefab and index. A NONE startType here would be refused, since
        // challengeInProgress is still true.
        StartChallenge(currentChallengePrefab, currentChallengeIndex, challengeeList, GameManager.gameManager.gameMode, startType);
    }
	#endregion

	private void ChangeStars()
    {
        GameManager.gameManager.storyManager.IndexOfCurrentStory();
    }

    public void DisableChallengeManager()
    {
        // Cleared before deactivating. StartChallenge sets it again.
        challengeInProgress = false;
        progressCamera.enabled = false;
        gameObject.SetActive(false);
    }
}
