/*
 * Spawns five presents half a second apart at random spots, and measures progress by pickups out
 * of five.
 */
using UnityEngine;
using System.Collections;

public class ChallengePickUpPresent : BaseChallenge
{
    public GameObject pickUpPrefab;
    int presents;

    void Start()
    {
        StartCoroutine("SpawnPresents");
    }

    public override void EvaluateChallenge()
    {
        base.EvaluateChallenge();
        // Collecting 5 pickups gives full progress.
        SetProgress(pickups / 5f);
    }

    public override string EndString()
    {
        return "Time : " + (Time.time - startTime);
    }

    IEnumerator SpawnPresents()
    {
        while (!challengeEnded)
        {
            GameObject newPresent = Instantiate(pickUpPrefab, new Vector3(Random.Range(-10, 10), 0, Random.Range(-10, 10)), Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0))) as GameObject;
            newPresent.transform.parent = transform;
            presents++;
            // Stops after the fifth present has been spawned.
            if (presents > 4)
            {
                StopCoroutine("SpawnPresents");
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
