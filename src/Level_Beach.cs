/*
 * Beach arena level that runs three hazards from the inherited list by index: entry 0 spawns crabs
 * on the arena rim, entry 1 sends a periodic tidal wave and entry 2 places surfboard obstacles, so
 * the list needs at least three entries. EnableLevelUnique and RunBetweenRoundsUnique rebuild
 * crabs and surfboards, and enabling also starts the endless tidal wave coroutine.
 * DisableLevelUnique and RemoveRandomLevelHazards take crabs and surfboards away. Rim crabs live
 * in slots that SpawnCrabs refills one at a time, while the wave spawns its own crabs and
 * jellyfish separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level_Beach : Level {

    //Instances
    public GameObject beachBallPrefab;
    public GameObject beachBall;
    public GameObject beachBall2;

    public GameObject crabPrefab;
    public GameObject stalagPrefab;
    public PhysicMaterial beachMaterial;
    public GameObject skies;
    public GameObject tidalWave;
    public GameObject tidalWaveObj;
    public GameObject tidalWaveFront;
    public GameObject tidalWaveTail;
    public GameObject tidalWaveSurf;
    public GameObject flagObj;
    public GameObject beachHouseDoor;
    public GameObject rockPrefab;
    public WaveAnimator tidalWaveGraphics;
    public Animator icecreamGuy;
    public SoundScript s_Environment;
    public SoundScript s_TidalWave;
    public SoundScript s_FlagUp;
    public SoundScript s_Whistle;
    /// <summary>
    /// When SetBug sets this, SpawnCrabs fills up to 400 slots, one every 0.02 seconds, with
    /// long-lived crabs anywhere inside the rim.
    /// </summary>
    private bool bug = false;

    public ParticleSystem ballSandParticle;

    //Variables
    public int minCrabs = 3;
    public int maxCrabs = 6;
    private int crabAmount;
    /// <summary>
    /// Slot list for rim crabs: a null or destroyed entry marks a free slot that SpawnCrabs
    /// refills.
    /// </summary>
    private List<Crab> rimCrabs = new List<Crab>();
    public List<PlayerEvent_Stalag> surfboards = new List<PlayerEvent_Stalag>();
    /// <summary>
    /// Jellyfish from the current wave; DespawnJellyFish shrinks and destroys them, and
    /// StartTidalWave then starts a fresh list.
    /// </summary>
    private List<GameObject> jellyFish = new List<GameObject>();

    /* NECESSARY */
    void Start()
    {
        s_Environment.PlaySound(0, false);
        StartCoroutine(RotateSkies());
    }

    public override void RemoveRandomLevelHazards()
    {
        // The base hook is empty, and both calls only remove, so surfboards and rim crabs stay
        // gone until the next respawn.
        base.RemoveRandomLevelHazards();

        SpawnSurfboards(true);
        RespawnRimCrabs(true);

    }

    IEnumerator RotateSkies()
    {
        while (true)
        {
            skies.transform.localEulerAngles += new Vector3(0, 0.35f * Time.deltaTime, 0);
            yield return 0;
        }
    }

    private void SpawnSurfboards(bool onlyRemove = false)
    {
        // Entries destroyed below remain in the list after an early return; the next call's
        // RemoveAll drops them.
        surfboards.RemoveAll(item => item == null);
        for (int i = 0; i < surfboards.Count; i++)
        {
            Destroy(surfboards[i].gameObject);
        }

        if (levelHazards[2].enabled == false || onlyRemove == true)
        {
            return;
        }

        surfboards = new List<PlayerEvent_Stalag>();

        // The bound is drawn anew on each check. When i is 0 or 1 the check always passes, since
        // the draw is 2 or 3, and when i is 2 it passes only on a draw of 3, so 2 or 3 boards are
        // made.
        for (int i = 0; i < Random.Range(2, 4); i++)
        {
            GameObject stalag = Instantiate(stalagPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            stalag.transform.localScale = new Vector3(2, 11.19f, 2);


            Vector3 spawnPosition = Vector3.zero;
            bool offsetPlayer = true;

            // Makes up to 15 tries for a spot at least √200 ≈ 14.1 units from placed boards and
            // √60 ≈ 7.7 units from each character's team position; if every try fails, the last
            // one is used anyway.
            for (int j = 0; offsetPlayer == true && j < 15; j++)
            {
                offsetPlayer = false;
                spawnPosition = GetStalagPosition();

                for (int k = 0; k < surfboards.Count; k++)
                {
                    Vector3 pos = spawnPosition - surfboards[k].transform.position;
                    if (pos.sqrMagnitude < (10 * 10) * 2)
                    {
                        offsetPlayer = true;
                        break;
                    }
                }

                for (int k = 0; k < GameManager.gameManager.Characters.Count; k++)
                {
                    if (GameManager.gameManager.Characters[k])
                    {
                        Vector3 pos = spawnPosition - GameManager.gameManager.Characters[k].teamPosition;
                        if (pos.sqrMagnitude < 60)
                        {
                            offsetPlayer = true;
                            break;
                        }
                    }
                }
            }
            stalag.transform.position = spawnPosition;
            stalag.GetComponent<PlayerEvent_Stalag>().limitedRotation = true;
            stalag.GetComponent<PlayerEvent_Stalag>().SetInstantUp(true);
            stalag.GetComponent<PlayerEvent_Stalag>().Instantiate();
            stalag.GetComponent<PlayerEvent_Stalag>().SetAlternativGraphics();
            stalag.transform.parent = this.transform;
            surfboards.Add(stalag.GetComponent<PlayerEvent_Stalag>());
        }
    }
    
    public void RemoveCloseSurfBoards()
    {
        float distToCam;
        bool firstOne = false;
        // Boards within 20 units of the world map camera are moved: the first to (7, its height,
        // 20), and any further ones 500 along X and 1000 up.
        for (int i = 0; i < surfboards.Count; i++)
        {
            distToCam = (GameManager.gameManager.worldMap.worldMapCamera.transform.position - surfboards[i].transform.position).sqrMagnitude;
            if (distToCam < 20 * 20)
            {
                if (firstOne == true)
                {
                    surfboards[i].transform.position += new Vector3(500, 1000, 0);
                }
                else
                {
                    surfboards[i].transform.position = new Vector3(7, surfboards[i].transform.position.y, 20);
                    firstOne = true;
                }
            }
        }
    }

    private Vector3 GetStalagPosition()
    {
        // Places the spot 15 to 20 units from the centre at a fixed height, then turns it by a
        // whole-degree angle from 0 to 359 around Y, so boards land in a ring.
        Vector3 spawnPosition = new Vector3(Random.Range(15.0f, 20.0f), 1.984721f, 0);

        spawnPosition = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)) * spawnPosition;

        return spawnPosition;
    }

    public override void BallHitGround(Vector3 pos)
    {
        ballSandParticle.transform.position = pos - new Vector3(0, 0.75f, 0);
        ballSandParticle.Emit(17);
    }
    
    public override void EnableLevelUnique()
    {
        base.EnableLevelUnique();

        icecreamGuy.SetBool("walking", false);

        // Child 0 of the shared level colliders gets the beach material here and loses it again in
        // DisableLevelUnique.
        GameManager.gameManager.levelColliders.GetChild(0).GetComponent<BoxCollider>().material = beachMaterial;

        RespawnRimCrabs(false);
        SpawnSurfboards();

        // StartTidalWave loops forever once started; on each pass it checks the tidal wave hazard
        // and the round state itself.
        StartCoroutine(StartTidalWave());
    }
    public override void DisableLevelUnique()
    {
        base.DisableLevelUnique();

        GameManager.gameManager.levelColliders.GetChild(0).GetComponent<BoxCollider>().material = null;

        SpawnSurfboards(true);

        for (int i = 0; i < rimCrabs.Count; i++)
        {
            if (rimCrabs[i])
            {
                rimCrabs[i].GetComponent<Crab>().ForceDetatch();
            }
        }
    }

    public override void RunBetweenRoundsUnique()
    {
        // Runs as many times as Crab.crabs held at the start and always detaches index 0.
        for (int i = Crab.crabs.Count; i-- > 0; )
        {
            if (Crab.crabs[0])
            {
                Crab.crabs[0].ForceDetatch();
            }

        }

        RespawnRimCrabs(false);
        SpawnSurfboards();
        DespawnJellyFish();

        base.RunBetweenRoundsUnique();
    }

    private void RespawnRimCrabs(bool removeOnly = false)
    {
        // Stopping by name works because the coroutine is started with the same string below.
        StopCoroutine("SpawnCrabs");

        for (int i = 0; i < rimCrabs.Count; i++)
        {
            if (rimCrabs[i])
            {
                rimCrabs[i].ForceDetatch();
            }
        }
        rimCrabs = new List<Crab>();

        // Returning here leaves the slot list empty and SpawnCrabs stopped, so no rim crabs come
        // back until the next respawn.
        if (levelHazards[0].enabled == false || removeOnly == true)
        {
            return;
        }

        // Integer Random.Range excludes its upper bound, hence the +1: with the defaults 3 and 6
        // the count is 3 to 6.
        crabAmount = Random.Range(minCrabs, maxCrabs + 1);

        for (int i = 0; i < crabAmount; i++)
        {
            // A normalized random direction scaled by 27 puts each crab on the rim circle in the
            // XZ plane; despawn times come out at about 13.5 to 16.5 seconds.
            Vector3 crabSpawnPos = Random.insideUnitCircle.normalized;
            crabSpawnPos = new Vector3(crabSpawnPos.x, 0, crabSpawnPos.y) * 27;

            GameObject crab = Instantiate(crabPrefab, crabSpawnPos, Quaternion.identity) as GameObject;
            Crab crabScript = crab.GetComponentInChildren<Crab>();

            crabScript.despawnTime = (15.0f) * Random.Range(0.9f, 1.1f);
            crabScript.Instantiate(crabSpawnPos);

            rimCrabs.Add(crabScript);
        }

        StartCoroutine("SpawnCrabs");
    }
    public void SetBug()
    {
        bug = true;
        // Pads the slot list to 800 nulls so that every slot index SpawnCrabs reads exists.
        crabAmount = 800;
        for (int i = rimCrabs.Count; i < crabAmount; i++)
        {
            rimCrabs.Add(null);
        }
    }
    IEnumerator SpawnCrabs()
    {
        while (true)
        {
            if (!GameManager.gameManager.starting)
            {
                // Scans slots in order, fills only the first free one and then breaks, so at most
                // one crab spawns per tick; Unity's null check also treats destroyed crabs as
                // free.
                for (int i = 0; i < (bug ? 400 : crabAmount); i++)
                {
                    // While bug is set, the list grows on demand so index i is always valid.
                    if (bug && i > rimCrabs.Count - 1)
                    {
                        rimCrabs.Add(null);
                    }
                    if (rimCrabs[i] == null)
                    {
                        Vector3 spawnPos = Random.insideUnitCircle.normalized;
                        if (bug)
                        {
                            spawnPos = new Vector3(spawnPos.x, 0, spawnPos.y) * Random.Range(0.0f, 27);
                        }
                        else
                        {
                            spawnPos = new Vector3(spawnPos.x, 0, spawnPos.y) * 27;
                        }

                        GameObject crab = Instantiate(crabPrefab, spawnPos, Quaternion.identity) as GameObject;
                        Crab crabScript = crab.GetComponentInChildren<Crab>();
                        if (bug)
                        {
                            crabScript.despawnTime = (150.0f) * Random.Range(0.9f, 1.1f);
                        }
                        else
                        {
                            crabScript.despawnTime = (15.0f) * Random.Range(0.9f, 1.1f);
                        }
                        crabScript.Instantiate(spawnPos);
                        rimCrabs[i] = crabScript;
                        break;
                    }
                }
            }
            if (bug)
            {
                yield return new WaitForSeconds(0.02f);
            }
            else
            {
                // Normal refill pace is one crab every 3 to 6 seconds at most.
                yield return new WaitForSeconds(Random.Range(3f, 6f));
            }
            
            
        }
    }

    public void DespawnJellyFish()
    {
        List<GameObject> oldJellys = new List<GameObject>();
        for (int i = 0; i < jellyFish.Count; i++)
        {
            if (jellyFish[i])
            {
                // The collider on child 1 is turned off first, so jellyfish stop colliding while
                // they shrink.
                jellyFish[i].transform.GetChild(1).GetComponent<SphereCollider>().enabled = false;
                oldJellys.Add(jellyFish[i]);
            }
        }

        // The coroutine works on its own list, so replacing jellyFish afterwards does not affect
        // the ones being removed.
        StartCoroutine(DespawnCurrentJellyFish(oldJellys));
    }
    IEnumerator DespawnCurrentJellyFish(List<GameObject> jellys)
    {
        for (int i = 0; i < jellys.Count; i++)
        {
            if (jellys[i])
            {
                // Starts shrinking one jellyfish per frame, each over 0.3 seconds; the wait below
                // lets the last one finish before all of them are destroyed.
                iTween.ScaleTo(jellys[i], Vector3.zero, 0.3f);
            }
            yield return 0;
        }

        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < jellys.Count; i++)
        {
            if (jellys[i])
            {
                Destroy(jellys[i]);
            }
            yield return 0;
        }
    }

    IEnumerator StartTidalWave()
    {
        while (true)
        {
            // A wave runs only while its hazard is on and a round is in play; otherwise the loop
            // waits 9 to 13 seconds and checks again.
            if (levelHazards[1].enabled && GameManager.gameManager.roundEnded == false && GameManager.gameManager.starting == false)
            {
                tidalWaveFront.SetActive(true);
                tidalWaveFront.transform.localScale = new Vector3(0.8371411f, 0, 2.343995f);
                // One random heading from −80 to 70 degrees steers both the wave and the flag.
                Vector3 rotation = new Vector3(0, Random.Range(-80.0f, 70.0f), 0);
                tidalWave.transform.localEulerAngles = rotation;

                Vector3 flagRotation = flagObj.transform.GetChild(1).eulerAngles;
                flagRotation.y = rotation.y;
                flagObj.transform.GetChild(1).eulerAngles = flagRotation;

                tidalWaveGraphics.StartWave();
                s_Whistle.PlaySound(1.1f, false);

                // There are 1.8 seconds between the whistle and the surge, and old jellyfish are
                // cleared before the new wave brings more.
                yield return new WaitForSeconds(1.8f);
                DespawnJellyFish();

                s_FlagUp.PlaySound(0, false);
                flagObj.GetComponent<BeachFlag>().Switch();

                jellyFish = new List<GameObject>();

                s_TidalWave.PlaySound(0, false);
                iTween.ScaleTo(tidalWaveFront, iTween.Hash("scale", new Vector3(0.8371411f, 1.674282f, 2.343995f), "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
                tidalWaveTail.GetComponent<WaveTailAnimator>().StartWave();
                tidalWaveSurf.GetComponent<BeachWaveSwitch>().startWave();

                yield return new WaitForSeconds(1.8f);
                // The round may have ended during the wait, in which case nothing spawns.
                if (GameManager.gameManager.roundEnded == false)
                {
                    // Integer ranges give 0 to 2 jellyfish and 2 or 3 crabs, or no crabs when the
                    // crab hazard is off.
                    int randomJellyfish = Random.Range(0, 3);
                    int randomCrabs = Random.Range(2, 4);
                    if (levelHazards[0].enabled == false)
                    {
                        randomCrabs = 0;
                    }

                    for (int i = 0; i < randomCrabs; i++)
                    {
                        // Crabs land 10 to 65 units behind the wave object and up to 7 to either
                        // side, turned by the wave heading. They are not added to the rim slots
                        // and use a fixed despawn time of 8.
                        Vector3 spawnPos = new Vector3(tidalWaveObj.transform.position.x, 0, tidalWaveObj.transform.position.z) + (Quaternion.Euler(rotation) * new Vector3(-Random.Range(10.0f, 65.0f), 0, Random.Range(-7.0f, 7.0f)));

                        GameObject crab = Instantiate(crabPrefab, spawnPos, Quaternion.identity) as GameObject;
                        Crab crabScript = crab.GetComponentInChildren<Crab>();

                        crabScript.despawnTime = (8);
                        crabScript.Instantiate(spawnPos);
                    }
                    for (int i = 0; i < randomJellyfish; i++)
                    {
                        StartCoroutine(SpawnJellyFish());
                    }
                    yield return new WaitForSeconds(1.0f);
                }
                else
                {
                    yield return new WaitForSeconds(1.0f);
                }

                // The front sinks back to zero height over 0.75 seconds before it is hidden and
                // the flag switched back. One full wave takes about 5.35 seconds, plus the 9 to 13
                // second pause.
                iTween.ScaleTo(tidalWaveFront, iTween.Hash("scale", new Vector3(0.8371411f, 0, 2.343995f), "time", 0.75f, "islocal", true, "easetype", iTween.EaseType.linear));
                yield return new WaitForSeconds(0.75f);
                tidalWaveFront.SetActive(false);

                flagObj.GetComponent<BeachFlag>().Switch();
                s_FlagUp.PlaySound(0, false);
            }
            yield return new WaitForSeconds(Random.Range(9.0f, 13.0f));
        }
    }

    IEnumerator SpawnJellyFish()
    {
        // The offset runs along the wave front's right axis. The delay (25 − offset)/50 staggers
        // spawns by position: an offset of 5 appears after 0.4 seconds, +25 at once and −25 after
        // 1 second.
        float random = Random.Range(-25f, 25f);
        Vector3 spawnPos = Vector3.zero + (tidalWaveFront.transform.right * random) + (tidalWaveFront.transform.forward * Random.Range(-4f, 4f));
        yield return new WaitForSeconds((25 - random) / 50.0f);
        spawnPos.y = 1;

        // Spawned from rockPrefab with a random yaw and recorded in jellyFish, so the next
        // DespawnJellyFish removes it.
        GameObject jfishInstance = Instantiate(rockPrefab, spawnPos, Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0))) as GameObject;

        jellyFish.Add(jfishInstance);
    }

    public override void OpenDoor()
    {
        // Bounce-eases the door to a local Y angle of about 338 in 0.4 seconds; CloseDoor returns
        // it to about 82 over 1 second.
        iTween.RotateTo(beachHouseDoor, iTween.Hash("rotation", new Vector3(270, 338.3416f, 0), "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
    }
    public override void CloseDoor()
    {
        iTween.RotateTo(beachHouseDoor, iTween.Hash("rotation", new Vector3(270, 82.34342f, 0), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
    }
}
