/*
 * Gym arena level. It turns background clouds each physics step and, while hazard 0 is enabled and
 * a round is in play, spawns a moving prefab at one of three fixed entry points. FixedUpdate
 * starts SpawnPoelsevogn by name whenever none is present or pending, and DestroyPoelsevogn stops
 * it by the same name and resets the spawn flags. Between rounds it clears active Slippery
 * objects, and cheers play on entering the arena and on impressive or double shots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level_Gym : Level {

    public List<Transform> clouds = new List<Transform>();
    public GymEnvironment environment;

    public GameObject carsten;

    public SoundScript s_Environment;
    public SoundScript s_Cheer;
    public GameObject poelsevognPrefab;
    public GameObject currentPoelsevogn;

    /// <summary>
    /// Cleared on enable and in DestroyPoelsevogn, so the next spawn first gets the extra start
    /// delay.
    /// </summary>
    private bool spawnedFirstPoelsevogn = false;
    private bool spawningPoelsevogn = false;
    private float poelsevognRespawnTime = 7;

    /// <summary>
    /// Three parallel lists filled in Start: one index picks a spawn point, its Y rotation and a
    /// move-to position, so the lists must stay the same length.
    /// </summary>
    private List<Vector3> spawnPos = new List<Vector3>();
    private List<float> spawnY = new List<float>();
    private List<Vector3> spawnMoveTo = new List<Vector3>();

    public bool rotateClouds = true;
    void Start() {
        if (s_Environment)
        {
            s_Environment.PlaySound(0, false);
        }

        spawnPos.Add(new Vector3(-46.61961f, 0, -18.85371f));
        spawnY.Add(64.32183f);
        spawnMoveTo.Add(new Vector3(-24.18602f, 0, -8.067675f));

        spawnPos.Add(new Vector3(48.79843f, 0, -13.36522f));
        spawnY.Add(279.5691f);
        spawnMoveTo.Add(new Vector3(27.10387f, 0, -9.707891f));

        spawnPos.Add(new Vector3(23.48484f, 0, 39.81448f));
        spawnY.Add(188.7123f);
        spawnMoveTo.Add(new Vector3(20.83292f, 0, 22.5089f));
    }

    public override void ResetLevel()
    {
        DestroyPoelsevogn();

        base.ResetLevel();
    }

    public override void RunBetweenRoundsUnique()
    {
        base.RunBetweenRoundsUnique();

        // Runs once per entry present at the start and always works on index 0: live entries get
        // ForceRemove, and dead ones are removed directly.
        for (int i = Slippery.activeSlippery.Count; i-- > 0; )
        {
            if (Slippery.activeSlippery[0])
            {
                Slippery.activeSlippery[0].ForceRemove();
            }
            else
            {
                Slippery.activeSlippery.RemoveAt(0);
            }
        }

        if (currentPoelsevogn)
        {
            currentPoelsevogn.GetComponent<PoelsevognScript>().InbetweenRound();
        }
    }

    public override void EnableLevelUnique()
    {
        base.EnableLevelUnique();

        environment.ResetRingGymnast();

        carsten.GetComponent<GymCrowd>().GetAngry();

        spawnedFirstPoelsevogn = false;
    }
    
    public override void EnterArena()
    {
        base.EnterArena();

        s_Cheer.PlaySound(1.1f, false);
    }
    public override void EndRound()
    {
        base.EndRound();
    }
    public override void NutShot()
    {
        base.NutShot();
    }
    public override void ImpressiveShot()
    {
        base.ImpressiveShot();

        s_Cheer.PlaySound(0, false);

    }
    public override void Double()
    {
        base.Double();

        s_Cheer.PlaySound(0, false);
    }
    public override void Dominating()
    {
        base.Dominating();
    }

    public override void OpenDoor()
    {
        // The coroutines run on the environment component rather than on this level.
        environment.StartCoroutine(environment.ForceOpen(1.3f, 1.5f));
    }
    public override void CloseDoor()
    {
        environment.StartCoroutine(environment.ForceClose());
    }

    void FixedUpdate()
    {
        if (rotateClouds)
        {
            for (int i = 0; i < clouds.Count; i++)
            {
                clouds[i].localEulerAngles += new Vector3(0, 0.01f, 0);
                // localEulerAngles reads back in the 0–360 range, so at 0.01 degrees per fixed
                // step a cloud sweeps from 100 to 270, then jumps back to 100.
                if (clouds[i].localEulerAngles.y > 270)
                {
                    clouds[i].localEulerAngles = new Vector3(0, 100, 0);
                }
            }
        }
        // The spawningPoelsevogn flag stops a second coroutine from starting on the next physics
        // step while one is still waiting.
        if (levelHazards[0].enabled == true && GameManager.gameManager.roundEnded == false &&  GameManager.gameManager.starting == false && spawningPoelsevogn == false && !currentPoelsevogn)
        {
            StartCoroutine("SpawnPoelsevogn");
        }     
    }

    public void DestroyPoelsevogn()
    {
        if (currentPoelsevogn)
        {
            Destroy(currentPoelsevogn);
        }
        StopCoroutine("SpawnPoelsevogn");
        spawningPoelsevogn = false;
        spawnedFirstPoelsevogn = false;
    
    }

    IEnumerator SpawnPoelsevogn()
    {
        spawningPoelsevogn = true;

        if (spawnedFirstPoelsevogn == false)
        {
            // The first spawn polls once a second until the round starts, then waits 5 more
            // seconds plus the respawn time, so at least 12 seconds; later spawns wait 7 seconds.
            while (GameManager.gameManager.roundEnded == true)
            {
                yield return new WaitForSeconds(1.0f);
            }
            yield return new WaitForSeconds(5.0f);
            spawnedFirstPoelsevogn = true;
        }

        yield return new WaitForSeconds(poelsevognRespawnTime);

        // Conditions are checked again because the round or the hazard may have changed during the
        // wait.
        if (GameManager.gameManager.roundEnded == false && levelHazards[0].enabled)
        {
            int randomNumber = Random.Range(0, spawnPos.Count);
            currentPoelsevogn = Instantiate(poelsevognPrefab, spawnPos[randomNumber],Quaternion.Euler(new Vector3(0, spawnY[randomNumber], 0))) as GameObject;
            currentPoelsevogn.GetComponent<PoelsevognScript>().ForceNewMoveToPos(spawnMoveTo[randomNumber]);
            // Spawn point 2 also opens the door and closes it 3 seconds later.
            if (randomNumber == 2)
            {
                OpenDoor();
                StartCoroutine(CloseDoorAfter(3.0f));
            }
        }

        spawningPoelsevogn = false;
    }

    IEnumerator CloseDoorAfter(float after)
    {
        yield return new WaitForSeconds(after);

        CloseDoor();
    
    }
}
