/*
 * Runs an oil-rig challenge in which a story-controlled captain and a stream of activists fight
 * the challengers. DuringStartTransaction sets up the captain, the crates and the crosshair, then
 * starts StartPushOut. StartPushOut plays a scripted opening push before SpawnActivists keeps the
 * activist count at maxActivists. StartUp adds a water-hose loop except on CASUAL. The B_
 * overrides react to kills, hits and revives: they award achievements, replace dead activists,
 * shield the captain from stuns by non-challengers, and pin knocked-off challengers to the rig
 * edge. The activists list and the colorIndicator and crossHair objects are shared across these
 * coroutines, and OnChallengeDestroy undoes the setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeG06MatchCaptain : BaseChallenge
{
    /// <summary>
    /// Held by an AIMover during the opening scene, then handed back to its AI. It is also the
    /// owner of the water hoses.
    /// </summary>
    private PlayerMove captain;
    private PlayerMove startActivist;

    /// <summary>
    /// One shared marker for a challenger hanging at the edge. It is moved, shown and hidden by
    /// LockRagdollToEdge and DescaleColorIndicator.
    /// </summary>
    public GameObject colorIndicator;

    public Transform activistStartPos;
    public Transform captainStartPos;
    public Transform captainEndPos;

    /// <summary>
    /// Counts the activists that take up spawn slots. ReplaceActivist removes dead ones before they
    /// are destroyed, so a slot frees up early.
    /// </summary>
    private List<PlayerMove> activists = new List<PlayerMove>();
    /// <summary>
    /// Default only. SetChallengeDifficulty sets it to 2 or 3.
    /// </summary>
    private int maxActivists = 3;

    private Level_OilRig oilRig;

    public GameObject crossHair;
    /// <summary>
    /// First child of crossHair. It is scaled from zero, so it stays invisible until the first hose
    /// warning.
    /// </summary>
    private GameObject crossHairChild;

    public override void DuringStartTransaction()
    {
        base.DuringStartTransaction();

        for (int i = 0; i < 3; i++)
        {
            // Copies the unique outfit of characters entry 9 into all three team slots, so that
            // entry looks the same whatever team it spawns on. Activists are spawned with 9 as
            // SpawnPlayer's last argument.
            PlayerPublic.playerPublic.characters[9].teamClothes[i] = PlayerPublic.playerPublic.characters[9].uniqueClothes;
        }

        if (GameManager.gameManager.singlePlayer)
        {
            GameManager.gameManager.Characters[0].gameObject.AddComponent<AISingleplayerMatchCaptain>();
            GameManager.gameManager.Characters[1].gameObject.AddComponent<AISingleplayerMatchCaptain>();
        }

        // The captain is always Characters[2], the same slot that SetChallengeDifficulty
        // configures.
        captain = GameManager.gameManager.Characters[2];
        captain.transform.position = captainStartPos.position;
        captain.EnablePlayerMove();
        captain.AIscript.currentStoryOverride = AIScript.StoryOverride.OVERRIDE;

        // The AIMover holds the captain at the start point without walking until StartPushOut
        // retargets it and later destroys it.
        captain.gameObject.AddComponent<AIMover>();
        captain.GetComponent<AIMover>().moveToPos = captainStartPos;
        captain.GetComponent<AIMover>().walk = false;
        captain.AIscript.rightStick = Vector2.zero;

        captain.playerAnimator.GetComponent<PlayerVisuals>().SetSwimSuit(false, -1);
        captain.ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(false, -1);
        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].playerAnimator.GetComponent<PlayerVisuals>().SetSwimSuit(false, 0);
            challengee[i].ragdollObj.GetComponent<PlayerVisuals>().SetSwimSuit(false, 0);
        }

        // The cast assumes the current level is the oil rig. boxReset stays false until
        // OnChallengeDestroy sets it back.
        oilRig = GameManager.gameManager.currentLevel as Level_OilRig;
        oilRig.boxReset = false;
        oilRig.ResetCrates(true);

        // Three fixed crate positions for the opening. RemoveAllActivists later places three
        // random ones instead.
        SpawnCrate(new Vector3(9.29f, 1.75f, 12.77f));
        SpawnCrate(new Vector3(1.2f, 1.75f, -19.5f));
        SpawnCrate(new Vector3(-8.7f, 1.75f, 8.9f));

        crossHair.transform.GetChild(0).GetComponent<Renderer>().material.color = captain.playerColor;
        crossHairChild = crossHair.transform.GetChild(0).gameObject;
        crossHairChild.transform.localScale = Vector3.zero;

        StartCoroutine(StartPushOut());
    }

    public override void SetChallengeDifficulty(ChallengeDifficulty d)
    {
        base.SetChallengeDifficulty(d);
        // CASUAL uses two activists, no water hoses and the spawn character 9. Other difficulties
        // use three activists, and ALLSTAR also sets achievement 1 from the start.
        if (challengeDifficulty == ChallengeDifficulty.CASUAL)
        {
            maxActivists = 2;
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[22]);
        }
        else
        {
            maxActivists = 3;
            GameManager.gameManager.Characters[2].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[8]);

            if (challengeDifficulty == ChallengeDifficulty.ALLSTAR)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true);
            }
        }
    }

    public void SpawnCrate(Vector3 pos)
    {
        // Random yaw of 0–359 degrees. The int Random.Range(0, 2) passes 0 or 1 as the third
        // argument.
        oilRig.SpawnABox(pos, new Vector3(0, UnityEngine.Random.Range(0, 360), 0), UnityEngine.Random.Range(0, 2), false);
    }

    public override void StartUp()
    {
        if (challengeDifficulty != ChallengeDifficulty.CASUAL)
        {
            // Started before base.StartUp. The coroutine still waits 8 seconds and skips cycles
            // while GameManager reports starting or roundEnded.
            StartCoroutine(SpawnWaterhoses());
        }

        base.StartUp();
    }

    public override void PlaceCharacters()
    {
        // Fixed positions for the first two characters are set before the base placement runs.
        GameManager.gameManager.Characters[0].transform.position = new Vector3(-12.9f, 0, -2.4f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(-3.7f, 0, 4.6f);

        base.PlaceCharacters();
    }

    private IEnumerator SpawnWaterhoses()
    {
        // One warning-and-fire cycle takes about 1.8 seconds: the crosshair grows over 1 s, and
        // the hose spawns after 0.7 s. The crosshair shrinks 0.5 s after the hose spawns and hides
        // 0.6 s after that. A random 7–14 second pause follows every pass, including skipped ones.
        yield return new WaitForSeconds(8);

        while (true)
        {
            if (!GameManager.gameManager.roundEnded && !GameManager.gameManager.starting)
            {
                float angle = UnityEngine.Random.Range(0, 360);

                crossHairChild.SetActive(true);
                // The crosshair is rotated to the same angle that is passed to
                // InstantiatePlayerHazard, so the warning points where the hose appears.
                crossHair.transform.eulerAngles = new Vector3(0, angle, 0);
                iTween.ScaleTo(crossHairChild, iTween.Hash("scale", new Vector3(5, 5, 5), "time", 1f, "easetype", iTween.EaseType.spring));
                yield return new WaitForSeconds(0.7f);
                GameObject hoseObj = GameManager.gameManager.InstantiatePlayerHazard(angle, 2, captain, false, true);
                GameInstance waterhose = hoseObj.GetComponent<GameInstance>();

                if (GameManager.gameManager.singlePlayer)
                {
                    PlayerMove waterhoseTarget = waterhose.AItarget.GetComponent<PlayerMove>();
                    // In single player, a hose aimed at a team-0 character other than the human
                    // player is retargeted to the human player.
                    if (waterhoseTarget && waterhoseTarget.playerTeam == 0 && waterhoseTarget != GameManager.gameManager.singlePlayerPlayer)
                    {
                        waterhose.AItarget = GameManager.gameManager.singlePlayerPlayer.gameObject;
                    }
                }

                yield return new WaitForSeconds(0.5f);

                iTween.ScaleTo(crossHairChild, iTween.Hash("scale", new Vector3(.2f, .2f, .2f), "time", .5f, "easetype", iTween.EaseType.easeOutQuad));
                yield return new WaitForSeconds(0.6f);
                crossHairChild.SetActive(false);
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(7f, 14f));
        }
    }

    private IEnumerator StartPushOut()
    {
        // Random.Range(0, 2) is 0 or 1, so the face is 12 or 15.
        int characterFace = 12 + UnityEngine.Random.Range(0, 2) * 3;
        PlayerMove startActivist = GameManager.gameManager.SpawnPlayer(7, true, 1, characterFace, 9).GetComponent<PlayerMove>();
        // The moveOutObject and crossHair are reparented under the challenge, so they are not
        // nested under the character.
        startActivist.moveOutObject.transform.parent = transform;
        startActivist.crossHair.transform.parent = transform;

        startActivist.transform.position = activistStartPos.position;
        startActivist.shadow.GetComponent<Renderer>().enabled = false;
        startActivist.colorRing.SetActive(false);
        // Layer 4 weight is set here unconditionally. SpawnActivist sets it only for face 15.
        startActivist.animatorObj.GetComponent<Animator>().SetLayerWeight(4, 0.75f);
        startActivist.SetSpecialPlayer(true, 1, 0);

        yield return new WaitForSeconds(1);

        // The crawl takes 4 seconds before the activist gets control. The captain starts walking
        // 1.5 s into it.
        StartCoroutine(ActivistCrawlUp(startActivist.gameObject, false));

        yield return new WaitForSeconds(1.5f);

        captain.GetComponent<AIMover>().moveToPos = captainEndPos;
        // Waits until the opening activist is within sqrt(15), about 3.87 units, of the captain,
        // or is destroyed, before the captain pushes.
        while (startActivist && (startActivist.transform.position - captain.transform.position).sqrMagnitude > 15)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        captain.playerPush.Push(true);

        yield return new WaitForSeconds(0.5f);

        // After the push, the captain returns to its normal AI and regular activist spawning
        // begins.
        Destroy(captain.GetComponent<AIMover>());
        captain.AIscript.currentStoryOverride = AIScript.StoryOverride.NONE;

        StartCoroutine(SpawnActivists());
    }

    private IEnumerator SpawnActivists()
    {
        while (true)
        {
            // Checked every fixed update. Spawning pauses while the captain is ragdolled, and each
            // spawn is followed by a 2–5 second gap.
            if (activists.Count < maxActivists && !captain.ragdoll)
            {
                SpawnActivist();
                yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
            }

            yield return new WaitForFixedUpdate();
        }
    }

    private int RandomActivistFace()
    {
        // Each of faces 12, 15 and 56 has a one-in-three chance.
        int randomActivistFace = UnityEngine.Random.Range(0, 3);
        if (randomActivistFace == 0)
            return 12;
        if (randomActivistFace == 1)
            return 15;
        else
            return 56;
    }

    private void SpawnActivist()
    {
        GameObject spawnedActivistInstnace;
        int characterFace = RandomActivistFace();
        // CASUAL activists use 9 as the last SpawnPlayer argument, and other difficulties use 23.
        spawnedActivistInstnace = GameManager.gameManager.SpawnPlayer(7, true, 1, characterFace, challengeDifficulty == ChallengeDifficulty.CASUAL ? 9 : 23);
        spawnedActivistInstnace.GetComponent<PlayerMove>().moveOutObject.transform.parent = transform;
        spawnedActivistInstnace.GetComponent<PlayerMove>().crossHair.transform.parent = transform;

        // The int Range yields 0–294, so the angle is -25 to 269 degrees. This leaves a 65-degree
        // arc, 270–335, where activists never appear.
        float horizontalAngle = UnityEngine.Random.Range(0, 360 - 65) - 25;
        // Rotating (0, -20, 30) about Y puts the activist 30 units from the rig centre and 20
        // below deck. For example, angle 90 gives (30, -20, 0).
        Vector3 position = Quaternion.Euler(new Vector3(0, horizontalAngle, 0)) * new Vector3(0, -20, 30);
        spawnedActivistInstnace.transform.position = position;
        // Adding 180 degrees turns the activist to face the rig centre.
        spawnedActivistInstnace.transform.eulerAngles = new Vector3(0, horizontalAngle + 180, 0);

        PlayerMove activistPlayerMove = spawnedActivistInstnace.GetComponent<PlayerMove>();
        activistPlayerMove.playerShoot.catchBall = false;
        // Activists cannot be pushed or catch the ball while climbing. ActivistCrawlUp re-enables
        // pushing about 3.5 s into the climb.
        activistPlayerMove.canBePushed = false;
        activistPlayerMove.shadow.GetComponent<Renderer>().enabled = false;
        activistPlayerMove.colorRing.SetActive(false);

        if (characterFace == 15)
        {
            activistPlayerMove.animatorObj.GetComponent<Animator>().SetLayerWeight(4, 0.75f);
        }

        float descaleTime = 0.5f;

        StartCoroutine(ActivistCrawlUp(spawnedActivistInstnace, false));
        activistPlayerMove.SetSpecialPlayer(true, 1, descaleTime);
        // The activist is added to the list immediately, so it counts toward maxActivists while
        // still climbing.
        activists.Add(activistPlayerMove);

        spawnedActivistInstnace.transform.parent = transform;
    }

    /// <summary>
    /// Timeline: the crawl animation starts at 0 s. A linear 3.5 s rise to y = 0 begins at 0.5 s,
    /// and the activist becomes pushable at 3.5 s. At 4 s the crawl pose ends, movement is enabled
    /// and the shadow and ring reappear. The existence checks cover activists destroyed mid-climb.
    /// </summary>
    private IEnumerator ActivistCrawlUp(GameObject activistInstance, bool withBall)
    {
        PlayerMove activistPlayerMove = activistInstance.GetComponent<PlayerMove>();
        if (withBall)
        {
            activistPlayerMove.playerShoot.hasBall = true;
            activistPlayerMove.colorRing.GetComponent<Renderer>().material.mainTexture = GameManager.gameManager.playerCircleFull;
            activistPlayerMove.playerShoot.graphics.SetActive(true);
            activistPlayerMove.playerShoot.graphics.GetComponent<BallFollow>().enabled = true;
        }

        activistPlayerMove.playerAnimator.CrawlingUp(true);

        yield return new WaitForSeconds(0.5f);

        if (activistInstance)
        {
            iTween.MoveTo(activistInstance, iTween.Hash("y", 0, "time", 3.5f, "easetype", iTween.EaseType.linear));
        }

        yield return new WaitForSeconds(1.5f);

        yield return new WaitForSeconds(1.5f);

        activistPlayerMove.canBePushed = true;

        yield return new WaitForSeconds(0.5f);

        if (activistInstance)
        {
            activistPlayerMove.playerAnimator.CrawlingUp(false);
            activistPlayerMove.EnablePlayerMove();
            activistPlayerMove.shadow.GetComponent<Renderer>().enabled = true;
            activistPlayerMove.colorRing.SetActive(true);
            iTween.ScaleFrom(activistPlayerMove.colorRing, new Vector3(.1f, .1f, .1f), 1);
        }
    }

    public override void B_SpecialPlayerKilled(PlayerMove specialPlayer, GameObject ball)
    {
        if (specialPlayer.pushed && specialPlayer.pushedBy && challengee.Contains(specialPlayer.pushedBy))
        {
            // sqrMagnitude is compared directly with levelRadius - 50. Achievement 0 needs a
            // challenger's push and an activist that died that far out.
            if (specialPlayer.transform.position.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius - 50)
            {
                GameManager.gameManager.challengeManager.SetChallengeAchievement(0, true, true);
            }
        }
        // Every dead activist goes through ReplaceActivist, whether or not the achievement fired.
        StartCoroutine(ReplaceActivist(specialPlayer));
    }

    public override void B_PlayerRevived(PlayerMove player)
    {
        // 790 is a squared distance, about 28.1 units from the rig centre. It roughly matches the
        // edge where LockRagdollToEdge hangs players.
        if (player.transform.position.sqrMagnitude > 790)
        {
            GameManager.gameManager.challengeManager.SetChallengeAchievement(1, true, true);
        }
        base.B_PlayerRevived(player);
    }

    public override void B_BananaShot(PlayerMove player, int distance, PlayerMove caster)
    {
        // Achievement 2 is awarded when a challenger's banana hits anyone outside the challenger
        // group.
        if (challengee.Contains(caster) && !challengee.Contains(player))
        {
            GameManager.gameManager.challengeManager.SetChallengeAchievement(2, true, true);
        }
        base.B_BananaShot(player, distance, caster);
    }

    private IEnumerator ReplaceActivist(PlayerMove activist)
    {
        // Removal happens after 1–5 s and destruction at 7 s total. For example, wait = 3 removes
        // the activist at 3 s and destroys it 4 s later.
        float wait = UnityEngine.Random.Range(1, 5f);
        yield return new WaitForSeconds(wait);
        if (activist)
        {
            activists.Remove(activist);
        }
        yield return new WaitForSeconds(7f - wait);
        if (activist)
        {
            activist.DestroyPlayer();
        }
    }

    public override void B_PlayerHit(PlayerMove player, BallScript ball)
    {
        base.B_PlayerHit(player, ball);
        if (player == captain)
        {
            // Balls from anyone but the challengers never stun the captain. A semi-stunned captain
            // is made invulnerable for the rest of the frame. Otherwise stunning is switched off,
            // and SetNotStunned clears any semi-stun at frame end.
            if (captain.semiStunned)
            {
                if (!challengee.Contains(ball.sender))
                {
                    captain.storyInvulnerable = true;
                    StartCoroutine(SetNotStoryInvulnerable());
                }
            }
            else
            {
                if (!challengee.Contains(ball.sender))
                {
                    captain.canBeStunned = false;
                    StartCoroutine(SetNotStunned());
                }
            }
        }
    }

    public override void B_PlayerKilled(PlayerMove player, GameObject ball)
    {
        if (challengee.Contains(player))
        {
            // A challenger is caught at the edge only if another player is still alive and the
            // story is not ALLSTAR. Otherwise the challenger may fall off.
            if (GetRandomAlivePlayer() != null && GameManager.gameManager.storyDifficulty != ChallengeDifficulty.ALLSTAR)
            {
                StartCoroutine(CheckRagdollPosition(player));
            }
            else
            {
                player.storyAllowedToFallDown = true;
            }
        }
        base.B_PlayerKilled(player, ball);
    }

    private IEnumerator CheckRagdollPosition(PlayerMove player)
    {
        player.s_Fall.StopSound();

        Transform ragdolPelvis = player.ragdollBase;
        // Polls every 0.1 s plus a frame while ragdolled. 40 * 20 = 800 as a squared distance
        // means about 28.3 units from the centre.
        while (player.ragdoll)
        {
            if (ragdolPelvis.position.sqrMagnitude > 40 * 20)
            {
                StartCoroutine(LockRagdollToEdge(player));
                break;
            }
            yield return new WaitForSeconds(0.1f);
            yield return null;
        }
    }

    private IEnumerator LockRagdollToEdge(PlayerMove player)
    {
        Transform ragdolPelvis = player.ragdollBase;
        // Projects the pelvis onto the horizontal plane and rescales it to radius 30 at y = -1.
        // For example, a pelvis at (40, 3, 0) becomes (30, -1, 0).
        Vector3 attatchPos = ragdolPelvis.position;
        attatchPos.y = 0;
        attatchPos = attatchPos.normalized * 30;
        attatchPos.y = -1;
        ragdolPelvis.position = attatchPos;
        // The ragdoll is hidden and the animated body is shown in the hanging pose, facing the
        // centre via -attatchPos. storyReviceFollowTransform is set while it hangs.
        player.animatorObj.GetComponent<PlayerVisuals>().SetRender(true);
        player.playerAnimator.Stunned(false);
        player.transform.forward = -attatchPos;
        player.playerAnimator.ShotOffOilrig(true);
        player.ragdollObj.GetComponent<PlayerVisuals>().SetRender(false);
        player.transform.position = new Vector3(player.ragdollSpline.position.x, player.transform.position.y, player.ragdollSpline.position.z);
        player.storyReviceFollowTransform = true;

        float startTime = Time.time;
        bool enabledColorIndicator = false;

        colorIndicator.transform.position = attatchPos + new Vector3(0, 3, 0);
        while (player.ragdoll)
        {
            // The indicator appears only after 6 seconds of hanging. It is shown once per lock.
            if (!enabledColorIndicator && Time.time > startTime + 6)
            {
                enabledColorIndicator = true;
                colorIndicator.transform.localScale = Vector3.one * 0.1f;
                colorIndicator.SetActive(true);
                LeanTween.scale(colorIndicator, Vector3.one * 3.6f, 0.3f).setEase(LeanTweenType.easeSpring);
            }
            // Re-pins the pelvis every frame so physics cannot pull the ragdoll away from the
            // edge.
            ragdolPelvis.position = attatchPos;
            yield return null;
        }

        StartCoroutine(DescaleColorIndicator());

        player.ragdollObj.GetComponent<PlayerVisuals>().SetRender(true);
        player.storyReviceFollowTransform = false;
    }

    private IEnumerator DescaleColorIndicator()
    {
        // Cancels any running grow tween first, so the shrink is not overridden.
        LeanTween.cancel(colorIndicator);
        LeanTween.scale(colorIndicator, Vector3.one * 0.1f, 0.3f).setEase(LeanTweenType.easeOutExpo);
        yield return new WaitForSeconds(0.3f);
        colorIndicator.SetActive(false);
    }

    private IEnumerator SetNotStoryInvulnerable()
    {
        // Invulnerability lasts only until the end of the frame in which the hit was handled.
        yield return new WaitForEndOfFrame();
        captain.storyInvulnerable = false;
    }

    public override void B_RoundEnded(PlayerMove winner)
    {
        base.B_RoundEnded(winner);
        StartCoroutine(RemoveAllActivists());
        StartCoroutine(DescaleColorIndicator());
    }

    private IEnumerator RemoveAllActivists()
    {
        yield return new WaitForSeconds(4);
        for (int i = 0; i < activists.Count; i++)
        {
            activists[i].DestroyPlayer();
        }
        // The list is replaced rather than cleared, and three crates are placed in random
        // directions 15–25 units out at y = 1.75.
        activists = new List<PlayerMove>();
        oilRig.ResetCrates(true);
        for (int i = 0; i < 3; i++)
        {
            Vector3 pos = UnityEngine.Random.insideUnitSphere;
            pos.y = 0;
            pos = pos.normalized * (15f + UnityEngine.Random.Range(0f, 10f));
            pos.y = 1.75f;
            SpawnCrate(pos);
        }
    }

    public override void OnChallengeDestroy()
    {
        base.OnChallengeDestroy();

        // Setting roundEnded also stops further hose cycles in SpawnWaterhoses.
        GameManager.gameManager.roundEnded = true;

        // Undoes the per-challenger edge-hanging state, so challengers do not stay hidden or
        // pinned after the challenge.
        for (int i = 0; i < challengee.Count; i++)
        {
            challengee[i].playerShoot.RemoveBall();
            challengee[i].playerAnimator.ShotOffOilrig(false);
            challengee[i].ragdollObj.GetComponent<PlayerVisuals>().SetRender(true);
            challengee[i].storyReviceFollowTransform = false;
            challengee[i].storyAllowedToFallDown = false;
        }

        for (int i = 0; i < activists.Count; i++)
        {
            // Entries may already be destroyed, so each one is checked before DestroyPlayer.
            if (activists[i])
            {
                activists[i].DestroyPlayer();
            }
        }

        if (oilRig)
        {
            // Restores crate resetting, which DuringStartTransaction turned off.
            oilRig.boxReset = true;
        }
    }

    private IEnumerator SetNotStunned()
    {
        yield return new WaitForEndOfFrame();
        captain.semiStunned = false;
        captain.stunnedStars.SetActive(false);
        // The 0.2 s gap keeps the captain unstunnable just after the non-challenger hit.
        yield return new WaitForSeconds(0.2f);
        captain.canBeStunned = true;
    }

    public override void OnChallengeOver()
    {
        base.OnChallengeOver();

        if (GameManager.gameManager.singlePlayer)
        {
            // Removes the single-player AI helpers added in DuringStartTransaction.
            Destroy(GameManager.gameManager.Characters[0].gameObject.GetComponent<AISingleplayerMatchCaptain>());
            Destroy(GameManager.gameManager.Characters[1].gameObject.GetComponent<AISingleplayerMatchCaptain>());
        }
    }
}
