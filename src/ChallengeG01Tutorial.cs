/*
 * Runs a scripted dodgeball tutorial followed by a two-against-two match for the two challengers.
 * DuringStartTransaction spawns a coach, a practice target, two opponents and (in single player)
 * tutorial AI helpers, and StartUp then launches the StartTutorial coroutine that chains the phase
 * coroutines T1 to T5 before the match setup. The phases advance by polling shared fields
 * (canProgress, passes, targetHits, targetPlayers, ragdoll flags) that the B_Pass and B_PlayerHit
 * callbacks update as the game reports passes and hits. OnChallengeDestroy undoes the setup by
 * destroying every spawned character, removing the helpers and restoring the gym crowd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeG01Tutorial : BaseChallenge
{
    public enum Phase
    {
        T1GetABall,
        T2Shoot,
        T3Revive,
        T4Pass,
        T5Dodge,
        T6Match,
        idle
    }

    /// <summary>
    /// Marks which tutorial step is accepting input; it is set back to idle between steps while the
    /// coach talks, and set to T6Match only at the very end of StartTutorial.
    /// </summary>
    public Phase currentPhase = Phase.idle;
    PlayerMove coach;

    public PlayerMove targetPlayer;
    GameObject targetPlayerHelmet;
    GameObject targetPlayerBodyarmor;
    /// <summary>
    /// Live list of the five approaching targets in the second shooting drill; B_PlayerHit removes
    /// a target when it is knocked out, and T2Shoot waits until the list is empty.
    /// </summary>
    public List<PlayerMove> targetPlayers = new List<PlayerMove>();
    /// <summary>
    /// Keeps every spawned target even after it leaves targetPlayers, so OnChallengeDestroy can
    /// still destroy the ones already knocked out.
    /// </summary>
    List<PlayerMove> targetPlayersRemove = new List<PlayerMove>();
    /// <summary>
    /// Texture choices for the spawned targets, read with a modulo so fewer than five entries are
    /// reused in turn.
    /// </summary>
    public List<int> targetTextures = new List<int>();
    /// <summary>
    /// Path points for the approaching targets: index 0 is the spawn, 1 a shared waypoint, 2 to 6
    /// the end spots, and 5 and 6 double as the dodge pair, so at least seven entries are needed.
    /// </summary>
    public List<Transform> targetsTransform = new List<Transform>();

    PlayerMove opponent1;
    PlayerMove opponent2;
    /// <summary>
    /// One clip per dialog index; StartChallengeDialog reads indices 0 to 7, so at least eight
    /// clips are needed.
    /// </summary>
    public List<AudioClip> coachSpeak = new List<AudioClip>();
    int currentDialog = 0;
    public GameObject ballPool;
    /// <summary>
    /// Set by the polling helpers (BothPlayersHasABall, PassFiveTimes) and read by the phase that
    /// started them; T2Shoot and T4Pass reset it to false first.
    /// </summary>
    bool canProgress;
    /// <summary>
    /// Set in B_PlayerHit when the matching challenger throws the ball that hits the practice
    /// target.
    /// </summary>
    bool player1 = false;
    bool player2 = false;
    /// <summary>
    /// Picks the challenger the ball shooter aims at in the dodge drill; T5Dodge flips it after
    /// each shot so the shots alternate.
    /// </summary>
    bool shootAtPlayer1 = false;

    /// <summary>
    /// Counts every hit on the practice target, whoever threw it.
    /// </summary>
    int targetHits = 0;

    public Color ballColor;
    public GameObject ballShooter;
    public GameObject killBall;
    public Transform shootPosition;

    public SoundScript s_Shoot;
    public SoundScript s_HitPillowDude;
    public SoundScript s_RollCannon;
    public SoundScript s_PowerThrow;
    public SoundScript s_KillPlayer;
    public SoundScript s_PlayersHit;
    public SoundScript s_CoachAttention;
    public SoundScript s_CoachSpeak;

    public ParticleSystem startBurst;
    /// <summary>
    /// Victim of the coach's scripted throw in T3Revive; TweenKillBall overwrites it with the
    /// challenger the ball actually reached.
    /// </summary>
    PlayerMove killPlayer;
    public Transform coachStartPos;
    public Transform coachMoveOut;
    public Transform coachGetBalPos;
    public Transform coachShootBallsPos;
    public Transform coachRevivePos;
    public Transform coachDodgePos;
    public Transform coachDodgePos2;
    public Transform coachEndPos;
    public Transform carstenStartPos;
    public Transform carstenEndPos;
    public Transform shooterStar;
    public Transform shooterEnd;
    public Transform opponent1Pos;

    public Transform opponent2Pos;

    public GameObject shootingWall;

    /// <summary>
    /// Incremented by B_Pass and polled by PassFiveTimes.
    /// </summary>
    int passes = 0;

    public override void DuringStartTransaction()
    {
        // The coach is kept out of the AI and made invulnerable, unable to use balls and
        // unpushable, so it only moves where its AIMover is sent.
        coach = GameManager.gameManager.SpawnPlayer(7, true, 0, 7, 1, -1).GetComponent<PlayerMove>();
        coach.SetPlayerParent(this.transform);
        
        coach.animatorObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[7], -1, true);
       
        
        
        coach.transform.position = coachStartPos.position;
        coach.transform.eulerAngles = new Vector3(0, 128.7532f, 0);
        coach.RemoveFromAI();
        coach.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        coach.canUseBalls = false;
        coach.EnablePlayerMove();
        coach.canRunEverywere = true;
        coach.canBePushed = false;
        coach.gameObject.AddComponent<AIMover>();
        coach.GetComponent<AIMover>().moveToPos = coachStartPos;
        coach.colorRing.SetActive(false);
        coach.playerShoot.graphics.gameObject.SetActive(true);
        coach.storyInvulnerable = true;

        
        // The practice target starts invulnerable unless SetPlayer(false) below runs; on ALLSTAR
        // or a retry the tutorial is skipped, so the target is set up that way from the start.
        targetPlayer = GameManager.gameManager.SpawnPlayer(7, true, 2, 8, 0, -1).GetComponent<PlayerMove>();
        targetPlayer.transform.parent = this.transform;
        
        targetPlayer.animatorObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[8], -1, true);
        targetPlayer.ragdollObj.GetComponent<PlayerVisuals>().UpdateColor(PlayerPublic.playerPublic.characters[8], -1, true);
        targetPlayer.transform.position = carstenStartPos.position;
        targetPlayer.transform.eulerAngles = new Vector3(0, 357.5601f, 0);
        targetPlayer.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        targetPlayer.canUseBalls = false;
        targetPlayer.EnablePlayerMove();
        targetPlayer.canRunEverywere = true;
        targetPlayer.gameObject.AddComponent<AIMover>();
        targetPlayer.GetComponent<AIMover>().moveToPos = carstenStartPos;
        targetPlayer.colorRing.SetActive(false);
        
        if (GameManager.gameManager.storyDifficulty == ChallengeDifficulty.ALLSTAR)
        {
            targetPlayer.SetPlayer(false);
        }
        if(startType == ChallengeManager.StartType.RETRY)
        {
            targetPlayer.SetPlayer(false);
        }
       
       
        // The coach's throw ball is tinted here once; the trail colour takes team fake ball colour
        // 0 at 60 percent alpha.
        killBall.GetComponent<Renderer>().material.color = ballColor;
        Color c = PlayerPublic.playerPublic.teamFakeBallColors[0];
        c.a = 0.6f;
        killBall.GetComponent<TrailRenderer>().material.SetColor("_TintColor", c);

        // Both opponents stay where they are spawned, with no movement enabled, until
        // StartTutorial brings them in for the match.
        opponent1 = GameManager.gameManager.SpawnPlayer(3, true, 1, 34, 4, -1).GetComponent<PlayerMove>();
        opponent1.colorRing.SetActive(false);
        opponent1.transform.position = opponent1Pos.position;
        opponent1.transform.rotation = opponent1Pos.rotation;

        opponent2 = GameManager.gameManager.SpawnPlayer(4, true, 1, 5, 4, -1).GetComponent<PlayerMove>();
        opponent2.colorRing.SetActive(false);
        opponent2.transform.position = opponent2Pos.position;
        opponent2.transform.rotation = opponent2Pos.rotation;

        // The tutorial AI helpers are added to both challengers in single player only, and
        // OnChallengeDestroy removes them under the same condition.
        if (GameManager.gameManager.singlePlayer)
        {
            GameManager.gameManager.Characters[0].gameObject.AddComponent<AISinglePlayerTutorial>();
            GameManager.gameManager.Characters[1].gameObject.AddComponent<AISinglePlayerTutorial>();
            
        }

        // The crowd is hidden for the tutorial and switched back on in OnChallengeDestroy.
        GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>().gymCrowd.SetActive(false);

        base.DuringStartTransaction();
    }
    
    /// <summary>
    /// Uses targetPlayer and both opponents, so it relies on DuringStartTransaction having spawned
    /// them already; ALLSTAR also sets both opponents to AI difficulty entry 1.
    /// </summary>
    public override void SetChallengeDifficulty(ChallengeDifficulty d)
    {
        base.SetChallengeDifficulty(d);

        if (d == ChallengeDifficulty.ALLSTAR)
        {
            targetPlayer.SetPlayer(false);
            opponent1.AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[1]);
            opponent2.AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[1]);
        }
    }

    /// <summary>
    /// Spawns one approaching target at targetsTransform[0], with the same story setup as the
    /// practice target. For example, with three textures, index 4 uses texture 4 % 3 = 1. It is
    /// added to both target lists, and the loop below clears the challengers' avoid entries for the
    /// opponents.
    /// </summary>
    void SpawnTargetPlayer(int index)
    {
        PlayerMove target = GameManager.gameManager.SpawnPlayer(7, true, 1, targetTextures[index % targetTextures.Count], 0, -1).GetComponent<PlayerMove>();
        target.transform.position = targetsTransform[0].position;
        target.transform.eulerAngles = new Vector3(0, 357.5601f, 0);
        target.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        target.canUseBalls = false;
        target.EnablePlayerMove();
        target.canRunEverywere = true;
        target.gameObject.AddComponent<AIMover>();
        target.GetComponent<AIMover>().moveToPos = targetsTransform[0];
        target.colorRing.SetActive(false);
        targetPlayers.Add(target);
        targetPlayersRemove.Add(target);

        //Make sure they are not avoiding boss
        for(int i = 0; i < 2; i++)
        {
            challengee[i].AIscript.RemoveAllSinglePlayerAvoid(opponent1);
            challengee[i].AIscript.RemoveAllSinglePlayerAvoid(opponent2);
        }
    }
   

    /// <summary>
    /// Staggers the approach of target index: it waits index * 4 seconds (index 3 starts after 12
    /// s), walks to the shared waypoint, then after 3 s heads to end spot 2 + index, and half a
    /// second later stops free running.
    /// </summary>
    IEnumerator MoveCharaterWait(PlayerMove mover, int index)
    {
        yield return new WaitForSeconds(index * 4);
        mover.GetComponent<AIMover>().moveToPos = targetsTransform[1];

        yield return new WaitForSeconds(3f);
        mover.GetComponent<AIMover>().moveToPos = targetsTransform[2 + index];
        yield return new WaitForSeconds(0.5f);
        mover.canRunEverywere = false;
        //Second battle they need to dodge
        if (index > 2)
        {
            Transform t1 = targetsTransform[6];
            Transform t2 = targetsTransform[5];
            bool first = (index == 4) ? true : false;
            while(!mover.ragdoll)
            {
               
                mover.GetComponent<AIMover>().moveToPos = (first) ? t1 : t2;
                first = !first;
                yield return new WaitForSeconds(2.5f);
              
            }
        }
    }
    
    /// <summary>
    /// Moves both challengers to fixed tutorial start points after the base placement.
    /// </summary>
    public override void PlaceCharacters()
    {
        base.PlaceCharacters();
        GameManager.gameManager.Characters[0].transform.position = new Vector3(2.6f, 0, -1.2f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(-2.057402f, 0, -2.057402f);
       
    }

    /// <summary>
    /// Passing stays off and ball kills stay off from here until the shooting drill; the match
    /// setup in StartTutorial turns both back on.
    /// </summary>
    public override void StartUp()
    {
        base.StartUp();

        StartCoroutine(StartTutorial());
        coach.GetComponent<AIMover>().moveToPos = coachMoveOut;
        GameManager.gameManager.roundEnded = false;
        GameManager.gameManager.moveToStartPos = false;
        for (int i = 0; i < 2; i++)
        {
            challengee[i].storyCanPass = false;
            challengee[i].AIscript.RemoveAllSinglePlayerAvoid(opponent1);
            challengee[i].AIscript.RemoveAllSinglePlayerAvoid(opponent2);

        }

        GameManager.gameManager.ballKills = false;

        if (GameManager.gameManager.musicManager)
        {
            GameManager.gameManager.musicManager.PlayDialogMusic(0, 0);
            GameManager.gameManager.musicManager.StopLevelEnd();
        }

        opponent1.storyInvulnerable = true;
        opponent2.storyInvulnerable = true;
    }

    /// <summary>
    /// Polled every frame and sets canProgress only once both challengers hold a ball at the same
    /// moment.
    /// </summary>
    IEnumerator BothPlayersHasABall()
    {
        while (!challengee[0].playerShoot.hasBall || !challengee[1].playerShoot.hasBall)
        {
            yield return 0;
        }

        canProgress = true;
    }

    /// <summary>
    /// Resets the thrower flags, then waits until each challenger has hit the practice target and
    /// it has taken at least five hits in total.
    /// </summary>
    IEnumerator HitAtLeastOnce()
    {
        player1 = false;
        player2 = false;

        while (!player1 || !player2 || targetHits < 5)
        {
            yield return 0;
        }

        canProgress = true;
    }

    /// <summary>
    /// Resets the counter, then waits for B_Pass to report four passes before setting canProgress.
    /// </summary>
    IEnumerator PassFiveTimes()
    {
        passes = 0;

        while (passes < 4)
        {
            yield return 0;
        }

        canProgress = true;
    }


    /// <summary>
    /// Plays the coach's wind-up for one second, then places the throw ball two units in front of
    /// the coach and 2.5 units up. The hand-held ball graphic is hidden so that only one ball
    /// shows. It then waits for the flight to end and shows the hit text on whoever was reached.
    /// </summary>
    IEnumerator CoachKillPlayer(PlayerMove player)
    {
        coach.playerAnimator.StartThrowing();
        s_PowerThrow.PlaySound(0.9f, false);
        yield return new WaitForSeconds(1f);
        coach.playerAnimator.StopThrowing(false);
        yield return new WaitForSeconds(0.05f);

        killBall.transform.position = coach.transform.position + coach.transform.forward * 2 + new Vector3(0, 2.5f, 0);
        coach.playerShoot.graphics.gameObject.SetActive(false);
        killBall.SetActive(true);

        yield return StartCoroutine(TweenKillBall(player));
        GameManager.gameManager.textmanager.SpawnText(killPlayer.transform.position, BallManager.ballManager.GetBam(), true);
        
    }

    /// <summary>
    /// Moves the ball up to 1.25 units per physics step toward the target, held at height 2.5, so
    /// the path follows the target as it runs. Any challenger within a squared distance of 8 (about
    /// 2.83 units) ends the flight and becomes killPlayer, even if it is not the player passed in.
    /// </summary>
    IEnumerator TweenKillBall(PlayerMove player)
    {
        bool hit = false;
        Transform _transform = killBall.transform;
        while (!hit)
        {
            
            Vector3 distenation = new Vector3(player.transform.position.x, 2.5f, player.transform.position.z);
            _transform.position = Vector3.MoveTowards(_transform.position, distenation, 1.25f);
            _transform.forward = _transform.position - distenation;

            for (int i = 0; i < 2; i++)
            {
                if ((_transform.position - challengee[i].transform.position).sqrMagnitude < 8)
                {
                    hit = true;
                    GameManager.gameManager.ballmanager.SpawnHitParticle(_transform.position, challengee[i].transform.position);
                    killPlayer = challengee[i];
                }
            }
            

            yield return new WaitForFixedUpdate();
        }
    }



    /// <summary>
    /// On ALLSTAR or a retry the lesson phases are skipped and achievements 0 and 1 are granted
    /// directly. Either way, the match setup that follows always runs.
    /// </summary>
    IEnumerator StartTutorial()
    {
        bool skipTut = false;
        if (GameManager.gameManager.storyDifficulty == ChallengeDifficulty.ALLSTAR)
        {
            skipTut = true;
        }
        else if (startType == ChallengeManager.StartType.RETRY)
        {
            skipTut = true;
        }

        yield return new WaitForSeconds(2f);
        
        if (!skipTut)
        {
            yield return StartCoroutine(T1GetABall());
            yield return StartCoroutine(T2Shoot());
            yield return StartCoroutine(T3Revive());
            yield return StartCoroutine(T4Pass());
            yield return StartCoroutine(T5Dodge());
        }
        else
        {
            GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
            GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
        }

        //-------T6: Match
        currentDialog = 7;
        // Dialog 7 is the match announcement; it is started without waiting so the coach can leave
        // while it plays.
        StartCoroutine(StartChallengeDialog(currentDialog));
        yield return new WaitForSeconds(4f);
        coach.GetComponent<AIMover>().moveToPos = coachEndPos;
        yield return new WaitForSeconds(1.7f);
        if (skipTut)
        {
            yield return new WaitForSeconds(1f);
        }

        //-----Match starts-----
        opponent1.EnablePlayerMove();
        opponent1.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        // Each opponent is pushed at half stick toward the arena centre, opposite its own XZ
        // position, with a growing ring, and the second one follows 0.3 s later.
        opponent1.AIscript.leftStick = -new Vector2(opponent1.transform.position.x, opponent1.transform.position.z).normalized * 0.5f;
        opponent1.canRunEverywere = true;
        opponent1.colorRing.SetActive(true);
        Vector3 ringSize = opponent1.colorRing.transform.localScale;
        opponent1.colorRing.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        LeanTween.scale(opponent1.colorRing, ringSize, 1f).setEase(LeanTweenType.easeInOutCirc);
        yield return new WaitForSeconds(0.3f);
        opponent2.EnablePlayerMove();
        opponent2.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;
        opponent2.AIscript.leftStick = -new Vector2(opponent2.transform.position.x, opponent2.transform.position.z).normalized * 0.5f;
        opponent2.canRunEverywere = true;
        opponent2.colorRing.SetActive(true);
        opponent2.colorRing.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        LeanTween.scale(opponent2.colorRing, ringSize, 1f).setEase(LeanTweenType.easeInOutCirc);
        
        
        // Entry 9 of the challenge text holds the opposing team name. Text such as "A#B" is split
        // at the first '#' into names 2 and 3 ("A" and "B"); without a '#', name 3 stays empty.
        string addText = LanguageManager.languageManager.GetChallengeList(GameManager.gameManager.challengeManager.currentChallengeIndex)[9];
        string addText2 = string.Empty;
        if (addText.Contains("#"))
        {
            string[] splitString = addText.Split("#"[0]);
            addText = splitString[0];
            addText2 = splitString[1];
        }
        GameManager.gameManager.transactionManager.customTeamNames[2] = addText;
        GameManager.gameManager.transactionManager.customTeamNames[3] = addText2;

        if (GameManager.gameManager.musicManager)
        {
            GameManager.gameManager.musicManager.DialogMusicFadeOut();
        }

        yield return new WaitForSeconds(1.8f);
        GameManager.gameManager.moveToStartPos = true;

        // Achievement 2 is checked in the background from the moment the match intro plays.
        GameManager.gameManager.PlayPriritix(3, -1);
        StartCoroutine(CheckArchivement3());

        yield return new WaitForSeconds(2f);

        opponent1.canRunEverywere = false;
        opponent2.canRunEverywere = false;
        coach.transform.position = coachEndPos.position;
        // This runs after PlayPriritix so that the match settings override the tutorial state. The
        // state being set is: passing on, vulnerability on, balls cleared, and AI override.
        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].storyCanPass = true;
            challengee[i].storyInvulnerable = false;        
            challengee[i].playerShoot.RemoveBall();
            challengee[i].AIOverwrite = true;
        }
        // Balls are cleared after every challenger has dropped theirs, so no tutorial ball carries
        // into the match. The ball pool is hidden as well.
        GameManager.gameManager.ballmanager.ResetBalls();

        opponent1.storyInvulnerable = false;
        opponent2.storyInvulnerable = false;
        GameManager.gameManager.ballKills = true;
        ballPool.SetActive(false);

        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].transform.position = challengee[i].teamPosition;
            challengee[i].AIOverwrite = true;
        }

        // The ball shooter is moved straight to its end pose; in the dodge drill it was only
        // tweened to its start pose.
        ballShooter.transform.position = shooterEnd.position;
        ballShooter.transform.rotation = shooterEnd.rotation;

        yield return new WaitForSeconds(2f);
        GameManager.gameManager.moveToStartPos = true;

        opponent1.transform.position = opponent1.teamPosition;
        opponent2.transform.position = opponent2.teamPosition;
        // Handing the opponents back to normal AI: they first go to their team start positions,
        // then the story override is cleared and their stick input zeroed.
        opponent1.AIscript.currentAIMindset = AIScript.AIMindset.MovetoStartPos;
        opponent2.AIscript.currentAIMindset = AIScript.AIMindset.MovetoStartPos;
        opponent2.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
        opponent1.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;
        opponent1.AIscript.leftStick = Vector2.zero;
        opponent2.AIscript.leftStick = Vector2.zero;

        
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < 2; i++)
        {
            // Refreshes each challenger's enemies and teammates now that the opponents are active
            // players.
            challengee[i].AIscript.UpdateEnemiesAndTeammates();
            challengee[i].AIscript.UpdateEnemiesAndTeammates();
        }
        currentPhase = Phase.T6Match;
    }

    //------T1: Ball Tutorial
    IEnumerator T1GetABall()
    {
        currentPhase = Phase.T1GetABall;

        //Spawn 5 balls
        for (int i = 0; i < 5; i++)
        {
            // Drops five loose balls one after another from height 20 at random points within 20
            // units of the centre.
            BallManager.ballManager.SpawnBall(true, new Vector3(UnityEngine.Random.Range(-20f, 20f), 20, UnityEngine.Random.Range(-20f, 20f)));
            yield return new WaitForSeconds(0.3f);
        }

        // The ball check runs alongside the dialog. Progress still waits at least 14.4 s after the
        // helper prompt appears, even if both players are already holding a ball.
        StartCoroutine(BothPlayersHasABall());
        currentDialog = 0;
        yield return StartCoroutine(StartChallengeDialog(currentDialog));
        GameManager.gameManager.challengeManager.ShowHelperObj(LanguageManager.languageManager.l.tutorial1, TutorialControls.ControllerType.LStick);

        yield return new WaitForSeconds(0.4f);
        
        yield return new WaitForSeconds(14f);

        while (!canProgress)
        {
            yield return 0;
        }

        GameManager.gameManager.challengeManager.HideHelperObj();
        yield return new WaitForSeconds(0.5f);
        coach.GetComponent<AIMover>().moveToPos = coachGetBalPos;
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator T2Shoot()
    {
        // The phase stays idle while dialogs 1 and 2 play, so shooting counts as part of the step
        // only after the helper prompt appears.
        currentPhase = Phase.idle;
        
        //----Shoot Ball tutorial
        currentDialog = 1;
        StartCoroutine(StartChallengeDialog(currentDialog));
        yield return new WaitForSeconds(1.5f);

        targetPlayer.GetComponent<AIMover>().moveToPos = carstenEndPos;

        // The ball pool grows from a tenth of its size to full size over half a second.
        Vector3 poolSize = ballPool.transform.localScale;
        ballPool.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        ballPool.SetActive(true);
        LeanTween.scale(ballPool, poolSize, 0.5f).setEase(LeanTweenType.easeInOutCirc);

        // Both challengers are emptied of balls and made invulnerable; ball kills are turned on
        // here, so that the target can be knocked out.
        BallManager.ballManager.ResetBalls();
        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].playerShoot.RemoveBall();
            challengee[i].storyInvulnerable = true;
        }
        GameManager.gameManager.ballKills = true;

        canProgress = false;
        while (GameManager.gameManager.dialogManager.dialogActive) yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.5f);
        currentDialog++;
        StartCoroutine(StartChallengeDialog(currentDialog));
        currentPhase = Phase.T2Shoot;

        GameManager.gameManager.challengeManager.ShowHelperObj(LanguageManager.languageManager.l.tutorial2, TutorialControls.ControllerType.RTrigger);

        // The drill ends only when the practice target is ragdolled, which B_PlayerHit causes once
        // a hit lands while the target is semi-stunned.
        targetPlayer.canRunEverywere = false;
        while (!targetPlayer.ragdoll)
        {
            yield return 0;
        }

        currentPhase = Phase.idle;
        // Achievement 0 is granted for knocking out the practice target.
        GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);

        GameManager.gameManager.textmanager.SpawnText(targetPlayer.transform.position, BallManager.ballManager.GetBam(), true);

        while (GameManager.gameManager.dialogManager.dialogActive)
            yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(2f);
        currentDialog++;
        StartCoroutine(StartChallengeDialog(currentDialog));

        yield return new WaitForSeconds(1.5f);

        

        //5 players appoches us 1 by 1
        for (int i = 0; i < 5; i++)
        {
            SpawnTargetPlayer(i);
            StartCoroutine(MoveCharaterWait(targetPlayers[i], i));
        }
        currentPhase = Phase.T2Shoot;
        
        //Wait until shot 5
        while (targetPlayers.Count > 0)
         {
             yield return new WaitForSeconds(0.3f);
         }

        currentPhase = Phase.idle;
        for (int i = 0; i < 2; i++)
        {
            // Passing is opened here so that T4Pass can count passes.
            challengee[i].storyCanPass = true;
        }
        GameManager.gameManager.challengeManager.HideHelperObj();

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// The coach turns to a victim and throws a ball that knocks it out. The phase then waits until
    /// that player is no longer ragdolled before granting achievement 1.
    /// </summary>
    IEnumerator T3Revive()
    {
        currentPhase = Phase.T3Revive;
        coach.GetComponent<AIMover>().moveToPos = coachRevivePos;
        s_CoachAttention.PlaySound(1.4f, false);
        // 3.6 seconds lets the coach walk to its revive position after the attention sound.
        yield return new WaitForSeconds(2f + 1.6f);
        if (GameManager.gameManager.singlePlayer)
        {
            // In single player the scripted victim is the player's own character; otherwise one of
            // the two challengers is picked at random (Range with ints excludes 2).
            killPlayer = GameManager.gameManager.singlePlayerPlayer;
        }
        else
        {
            killPlayer = challengee[UnityEngine.Random.Range(0, 2)];
        }
        coach.SetLookAtCharacter(killPlayer);
        yield return StartCoroutine(CoachKillPlayer(killPlayer));
        LeanTween.scale(ballPool, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInOutCirc);
        // Any stun ball still held by a challenger is removed before the scripted knockout.
        for (int i = 0; i < challengee.Count; i++)
        {
            if (challengee[i].playerShoot.stunBall)
            {
                challengee[i].playerShoot.RemoveBall();
            }
        }

        // The two particle children stop emitting and are moved to the challenge. After the first
        // reparent the former child 6 becomes child 5, so the second line moves that one too, and
        // both trails can fade out while the ball is hidden.
        killBall.transform.GetChild(6).GetComponent<ParticleSystem>().enableEmission = false;
        killBall.transform.GetChild(5).GetComponent<ParticleSystem>().enableEmission = false;
        killBall.transform.GetChild(5).transform.parent = this.transform;
        killBall.transform.GetChild(5).transform.parent = this.transform;
        killBall.SetActive(false);

        // A real ball drops where the throw ball was. It moves horizontally away from the victim
        // at speed 10, with a random yaw of up to 20 degrees either way.
        GameObject spawnBall = BallManager.ballManager.SpawnBall(true, killBall.transform.position);
        Vector3 velocity = killBall.transform.position - killPlayer.transform.position;
        velocity.y = 0;
        velocity = velocity.normalized;
        spawnBall.GetComponent<Rigidbody>().velocity = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(-20f, 20f), 0)) * (velocity * 10);

        killPlayer.playerShoot.Die(killPlayer, null, true, PlayerMove.KillSound.NONE);
        killPlayer.s_Eliminated.PlaySound(0.1f, false);
        BallManager.ballManager.PlayBallHit("", true);
        s_KillPlayer.PlaySound(0.1f, false);
        // Stores the victim's name in dialog global string 0 before dialog 4 starts.
        Dialoguer.SetGlobalString(0, killPlayer.playerName);

        yield return new WaitForSeconds(0.5f);
        ballPool.SetActive(false);
        //Players is evaporated
        yield return new WaitForSeconds(0.5f);


        currentDialog = 4;
        yield return StartCoroutine(StartChallengeDialog(currentDialog));

        // Waits until the knocked-out player is no longer ragdolled, which marks the revive step
        // as done.
        while (killPlayer.ragdoll)
        {
            yield return 0;
        }
        GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
        yield return new WaitForSeconds(1f);
    }

    IEnumerator T4Pass()
    {
        currentPhase = Phase.T4Pass;
        // On ALLSTAR one ball is spawned at the origin and the ball pool shrinks away. This is the
        // only place the pass step gives out a ball itself.
        if (GameManager.gameManager.storyDifficulty == ChallengeDifficulty.ALLSTAR)
        {
            BallManager.ballManager.SpawnBall(false, Vector3.zero);
            LeanTween.scale(ballPool, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInOutCirc);
            yield return new WaitForSeconds(0.5f);
            ballPool.SetActive(false);
        }
        while (GameManager.gameManager.dialogManager.dialogActive) yield return new WaitForSeconds(0.1f);
        currentDialog = 5;
        StartCoroutine(StartChallengeDialog(currentDialog));
        yield return new WaitForSeconds(2f);

        GameManager.gameManager.challengeManager.ShowHelperObj(LanguageManager.languageManager.l.tutorial3, TutorialControls.ControllerType.RBumper);

        // canProgress is reset first so that a value left over from T1 cannot end the step early.
        canProgress = false;
        StartCoroutine(PassFiveTimes());

        while (!canProgress)
        {
            yield return 0;
        }
        
        GameManager.gameManager.challengeManager.HideHelperObj();
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Shows the shooting wall, brings the ball shooter in with a coach animation, and fires ten
    /// stun super balls while the shooter turns toward the current challenger. After that the wall
    /// and the aiming coroutine are shut down.
    /// </summary>
    IEnumerator T5Dodge()
    {
        currentPhase = Phase.T5Dodge;
        shootingWall.SetActive(true);

        coach.GetComponent<AIMover>().moveToPos = coachDodgePos;
        currentDialog = 6;
        StartCoroutine(StartChallengeDialog(currentDialog));

        yield return new WaitForSeconds(2f);
        coach.playerAnimator.StartPunch();
        s_RollCannon.PlaySound(0.55f, false);
        yield return new WaitForSeconds(0.7f);
        coach.playerAnimator.StopPunch();
        yield return new WaitForSeconds(0.1f);
        
        // The 4-second tween moves the shooter into its firing pose, and the coach moves aside
        // halfway through it.
        LeanTween.moveLocal(ballShooter, shooterStar.position, 4f).setEase(LeanTweenType.easeInOutCirc);
        LeanTween.rotateLocal(ballShooter, shooterStar.eulerAngles, 4f).setEase(LeanTweenType.easeInOutCirc);
       
        yield return new WaitForSeconds(2f);
        coach.GetComponent<AIMover>().moveToPos = coachDodgePos2;
        yield return new WaitForSeconds(2f);

        // Started by name so the StopCoroutine by name after the loop can end its endless loop.
        StartCoroutine("RotateToPlayers");

        GameManager.gameManager.challengeManager.ShowHelperObj(LanguageManager.languageManager.l.tutorial4, TutorialControls.ControllerType.LTrigger);

        // Ten shots at two-second intervals (1.8 s wait plus 0.2 s recoil), for about twenty
        // seconds, and the target alternates after each shot.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(1.8f);
            StartCoroutine(ballShooterRecoil());
            ShootBall(shootPosition.position, ballShooter.transform.forward);
            yield return new WaitForSeconds(0.2f);
            shootAtPlayer1 = !shootAtPlayer1;
        }

        GameManager.gameManager.challengeManager.HideHelperObj();

        shootingWall.SetActive(false);

        StopCoroutine("RotateToPlayers");
        yield return new WaitForSeconds(2f);
    
    }

    /// <summary>
    /// Each physics step turns the shooter 1 percent of the way toward the chosen challenger.
    /// Aiming is kept flat, and the shot goes along the shooter's forward direction, so a moving
    /// player is led only slowly.
    /// </summary>
    IEnumerator RotateToPlayers()
    {
        while (true)
        {
            Vector3 targetPos = (shootAtPlayer1) ? challengee[0].transform.position : challengee[1].transform.position;
            Vector3 newForward = (targetPos - shootPosition.transform.position);
            newForward.y = 0;
            
            ballShooter.transform.forward = Vector3.Lerp(ballShooter.transform.forward, newForward, 0.01f);

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Fires one pooled ball as a stun super ball moving at dir * 3000 / 50 = 60 units per second,
    /// and emits one smoke puff turned to match the direction.
    /// </summary>
    void ShootBall(Vector3 pos, Vector3 dir)
    {
        startBurst.transform.position = pos;
        EmitSmokeCloud(dir);

        GameObject go = ObjectPool.instance.GetObjectForType("Ball", false);
        go.transform.position = pos;

        go.GetComponent<BallScript>().InitializeBall(100, dir, Color.yellow, null, 0, null);
        go.GetComponent<BallScript>().SetStunBall("");
        
        //God til at doge
        go.GetComponent<BallScript>().SetSuperBall(true);
        go.GetComponent<Rigidbody>().velocity = (dir * 3000 / (50));

        go.transform.forward = transform.forward;
        GameManager.gameManager.ballmanager.AddBall(go);

        // In single player the targeted challenger's AI is told to dodge at 90 degrees to the
        // shot, to the left or right at random.
        if (GameManager.gameManager.singlePlayer)
        {
            AIScript script = (shootAtPlayer1) ? challengee[0].AIscript : challengee[1].AIscript;
            Vector3 vecdir = Quaternion.AngleAxis((Random.value > 0.5) ? 90 : -90, Vector3.up) * dir;
            script.DodgeDirection(new Vector2(vecdir.x, vecdir.z));
        }

        s_Shoot.PlaySound(0, false);
     
    }

    /// <summary>
    /// Kicks the barrel (child 0) back to 345 degrees in 0.2 s and then returns it to zero over 0.6
    /// s.
    /// </summary>
    IEnumerator ballShooterRecoil()
    {
        LeanTween.rotateLocal(ballShooter.transform.GetChild(0).gameObject, new Vector3(345, 0, 0), 0.2f).setEase(LeanTweenType.easeInOutCirc);
        yield return new WaitForSeconds(0.2f);
        LeanTween.rotateLocal(ballShooter.transform.GetChild(0).gameObject, new Vector3(0, 0, 0), 0.6f).setEase(LeanTweenType.easeInOutCirc);
    }

    /// <summary>
    /// Turns the shot direction into a particle rotation. The flat angle to (0, -1) is found, and
    /// the z of the cross product gives the side. For direction (1,0,0) the angle is 90 and z is
    /// -1, so the rotation is 270/180 * PI = 1.5 PI; for (-1,0,0) z is +1, the angle becomes 270,
    /// and the rotation is 0.5 PI.
    /// </summary>
    public void EmitSmokeCloud(Vector3 direction)
    {
        Vector2 vec1 = new Vector2(direction.x, direction.z);
        Vector2 vec2 = new Vector2(0, -1);
        float ang = Vector2.Angle(vec1, vec2);
        Vector3 cross = Vector3.Cross(vec1, vec2);

        if (cross.z > 0)
            ang = 360 - ang;

        startBurst.startRotation = ((360 - ang) / 180) * Mathf.PI;
        startBurst.Emit(1);
    }

  

    /// <summary>
    /// Checks once a second and grants achievement 2 the first time both opponents are ragdolled
    /// together, then stops.
    /// </summary>
    IEnumerator CheckArchivement3()
    {
        while (true)
        {
            if (opponent1.ragdoll && opponent2.ragdoll)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
                break;
            }
            yield return new WaitForSeconds(1f);
        }

    }

    /// <summary>
    /// Plays the clip for this dialog index on the coach and starts in-game dialog number dialog
    /// for character 7. The talking animation ends once the dialog manager reports the dialog
    /// closed, after at least one second.
    /// </summary>
    IEnumerator StartChallengeDialog(int dialog)
    {
        s_CoachSpeak.audioClips = new List<AudioClip>();
        s_CoachSpeak.audioClips.Add(coachSpeak[dialog]);
        s_CoachSpeak.PlaySound(0, false);
        coach.animatorObj.GetComponent<BaseAnimator>().SetTalk(true, s_CoachSpeak.GetAudioSource());
        coach.animatorObj.GetComponent<BaseAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Angry);
        GameManager.gameManager.dialogManager.StartIngameDialog("InGame", 7, -1, dialog, BaseAnimator.FacialExpressions.Angry);
        yield return new WaitForSeconds(1f);
        while (GameManager.gameManager.dialogManager.dialogActive) yield return new WaitForSeconds(0.1f);
        coach.animatorObj.GetComponent<BaseAnimator>().SetTalk(false, null);
    }

    /// <summary>
    /// Counts every pass reported in any phase; PassFiveTimes resets the count before it waits.
    /// </summary>
    public override void B_Pass(PlayerMove player, BallScript ball)
    {
        passes++;
        
    }

    /// <summary>
    /// Handles hits on the practice target and the approaching targets before the base handling;
    /// other players go only to the base.
    /// </summary>
    public override void B_PlayerHit(PlayerMove player, BallScript ball)
    {
      
        if (targetPlayer == player)
        {
            if (targetPlayer.storyInvulnerable)
            {
                s_HitPillowDude.PlaySound(0, false);
            }

            // The hit counter and thrower flags update on every hit to the practice target,
            // whatever the phase.
            targetHits++;

            if (ball.sender == challengee[0])
                player1 = true;
            if (ball.sender == challengee[1])
                player2 = true;

            // One invulnerable hit in four, on average, shows a small "AW!" text.
            if (player.storyInvulnerable && UnityEngine.Random.Range(0, 4) == 0)
            {
                GameManager.gameManager.textmanager.SpawnSmallText(player.transform.position, "AW!");
            }

            if (!player.storyInvulnerable && !player.semiStunned)
            {
                s_PlayersHit.PlaySound(0, false);
            }

            // A semi-stunned practice target is knocked out with the hitting player passed as
            // killer, and its stun stars are hidden.
            if (targetPlayer.semiStunned )
            {
                targetPlayer.playerShoot.Die(player, ball.gameObject, true, PlayerMove.KillSound.NONE);
                targetPlayer.stunnedStars.SetActive(false);
            
                BallManager.ballManager.PlayBallHit("", ball.superBall);
                targetPlayer.s_Eliminated.PlaySound(0, false);
            }
        }
        else if (targetPlayers.Contains(player))
        {
            // An approaching target only falls once it is semi-stunned when hit, and only then
            // leaves targetPlayers, which T2Shoot is waiting to see empty.
            if (player.semiStunned)
            {
                GameManager.gameManager.textmanager.SpawnText(player.transform.position, BallManager.ballManager.GetBam(), true);
                player.playerShoot.Die(player, ball.gameObject, true, PlayerMove.KillSound.NONE);
                BallManager.ballManager.PlayBallHit("", ball.superBall);
                targetPlayer.s_Eliminated.PlaySound(0, false);
                targetPlayers.Remove(player);
                
            }
        }

        base.B_PlayerHit(player, ball);
    }


    /// <summary>
    /// Fades the dialog music when a music manager exists, in addition to the base handling.
    /// </summary>
    public override void OnChallengeOver()
    {
        base.OnChallengeOver();
        if (GameManager.gameManager.musicManager)
        {
            GameManager.gameManager.musicManager.DialogMusicFadeOut();
        }
    }

    /// <summary>
    /// Resets the challengers to normal play (no ball, vulnerable, passing allowed, modifiers
    /// reset) and destroys every character this challenge spawned.
    /// </summary>
    public override void OnChallengeDestroy()
    {
        base.OnChallengeDestroy();

        if (GameManager.gameManager.singlePlayer)
        {
            GameObject.Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISinglePlayerTutorial>());
            GameObject.Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISinglePlayerTutorial>());
        }

        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].playerShoot.RemoveBall();
            challengee[i].storyInvulnerable = false;
            challengee[i].ResetModifiers();
            challengee[i].storyCanPass = true;
        }
        
        // Uses the list that never loses entries, so knocked-out targets are destroyed as well.
        for (int i = 0; i <targetPlayersRemove.Count; i++)
        {
            targetPlayersRemove[i].DestroyPlayer();
        }
        GameManager.gameManager.ballmanager.ResetBalls();


        GameManager.gameManager.challengeManager.HideHelperObj();
        opponent1.DestroyPlayer();
        opponent2.DestroyPlayer();
        coach.DestroyPlayer();
        targetPlayer.DestroyPlayer();

        GameManager.gameManager.currentLevel.GetComponent<Level_GymPublic>().gymCrowd.SetActive(true);
    }
}
