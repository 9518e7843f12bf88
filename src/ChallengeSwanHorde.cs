/*
 * Spawns swans from random angles every half second until the challenge ends. Progress is the time
 * survived, with 20 seconds counting as full.
 */
using UnityEngine;
using System.Collections;

public class ChallengeSwanHorde : BaseChallenge
{
    public GameObject swanSpawner;
    public override void StartUp()
    {
        base.StartUp();
        swanSpawner = Instantiate(swanSpawner, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        swanSpawner.transform.parent = transform;
        StartCoroutine(SpawnSwans());
    }

    public override void EvaluateChallenge()
    {
        base.EvaluateChallenge();
        SetProgress((Time.time - startTime) / 20f);
    }

    IEnumerator SpawnSwans()
    {
        while(!challengeEnded)
        {
            yield return new WaitForSeconds(0.5f);
            swanSpawner.GetComponent<InstanceSpawnScript>().SpawnInstance(Random.Range(0, 360), gameObject);
        }
    }
}
