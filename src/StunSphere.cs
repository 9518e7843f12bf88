/*
 * A pooled bee swarm that leaves a hive. ResetObj starts the run and schedules the return to the
 * pool after despawnTime. Each physics step grows the stun sphere up to scale 10; the swarm drifts
 * towards the detached hive for 0.75 s, then chases the nearest living character. Decay runs the
 * timeline: sound, colliders on after 1.2 s, hive fade, then sphere fade. OnPool undoes the hive
 * detachment and stops the timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StunSphere : MonoBehaviour {
    #region Variables
    private float startTime;
    public float speed = 0.35f;
    private Transform target;

    private bool detatchHive = true;

    public GameObject beeStunSphere;
    public GameObject hive;

    public float despawnTime = 5f;
    public float hiveFadeDelay = 3f;
    
    public GameObject AICollider;

	public SoundScript s_BeeAttack;
    private float aggressiveLimit = 20;
    
    public Material beeMaterial;
    #endregion

    #region Methods
    public void ResetObj()
    {
        // The bee material must be set up before its colour is reset below.
        FindBeeMaterial();

        startTime = Time.time;
        beeMaterial.color = Color.white;
        AICollider.SetActive(false);

        // Chooses a new target every second until OnPool cancels it.
        InvokeRepeating("ReevaluateTarget", 0f, 1f);

        beeStunSphere.GetComponent<SphereCollider>().enabled = false;
        beeStunSphere.transform.localScale = new Vector3(1, 1, 1);
        
        ObjectPool.instance.PoolObject(gameObject, despawnTime);
        hive.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        StartCoroutine("Decay");

        detatchHive = true;
    }

    private void FindBeeMaterial()
    {
        // Runs once per object: it copies the first renderer's material and gives that one
        // instance to every child renderer, so setting beeMaterial.color fades all the bees
        // together.
        if (beeMaterial) return;
        Renderer[] rs = beeStunSphere.GetComponentsInChildren<Renderer>();
        beeMaterial = rs[0].material;
        beeMaterial.name = "BeeFadeMaterial";
        foreach (Renderer r in rs)
        {
            r.material = beeMaterial;
        }
    }

    private void ReevaluateTarget()
    {
        // Works with squared distances to find the nearest character that is not a ragdoll;
        // ragdolled or destroyed entries are skipped.
        float dist = float.MaxValue;
        target = null;
        for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
        {
            if (GameManager.gameManager.Characters[i] && !GameManager.gameManager.Characters[i].ragdoll)
            {
                if ((GameManager.gameManager.Characters[i].transform.position - transform.position).sqrMagnitude < dist)
                {
                    target = GameManager.gameManager.Characters[i].transform;
                    dist = (GameManager.gameManager.Characters[i].transform.position - transform.position).sqrMagnitude;
                }
            }
        }

        // The target is dropped when it is more than aggressiveLimit (20) units from the hive, so
        // the swarm falls back to the hive.
        if (target && hive && Vector3.Distance(target.transform.position, hive.transform.position) > aggressiveLimit)
        {
            target = null;
        }
    }

    void FixedUpdate () {
        if (detatchHive)
        {
            detatchHive = false;
            hive.transform.parent = null;
        }
        if (beeStunSphere.transform.localScale.x < 10)
        {
            // Grows by 0.1 per physics step, scaled by timeScale, so going from 1 to 10 takes
            // about 90 steps at normal speed.
            beeStunSphere.transform.localScale += new Vector3(0.1f, 0.1f, 0.1f) * Time.timeScale;
        }
        else
        {
            beeStunSphere.transform.localScale = new Vector3(10, 10, 10);
        }

        // The chase speed ramps from 0 at 0.75 s to full speed at 1.25 s, and the swarm stops
        // moving within 1 unit of the target.
        if (Time.time > startTime + 0.75f && target && Vector3.Distance(transform.position, target.position) > 1.0f)
        {
            transform.position += -(transform.position - target.position).normalized
                * speed * Mathf.Clamp01((Time.time - startTime - 0.75f) * 2);
        }
        else if (Time.time < startTime + 0.75f || !target)
        {
            // Drift towards the hive at a third of speed, used during the first 0.75 s or when
            // there is no target.
            transform.position += -(transform.position - hive.transform.position).normalized / 3 * speed;
        }

    }
    private IEnumerator Decay()
    {
        s_BeeAttack.PlaySound();
        foreach (Material m in hive.GetComponent<Renderer>().materials)
        {
            Color fadeColor = m.color;
            fadeColor.a = 1.0f;
            m.color = fadeColor;
        }

        yield return new WaitForSeconds(1.2f);

        beeStunSphere.GetComponent<SphereCollider>().enabled = true;
        AICollider.SetActive(true);

        // Together with the 1.2 s already waited, the hive fade starts hiveFadeDelay seconds after
        // ResetObj.
        yield return new WaitForSeconds(hiveFadeDelay - 1.2f);
 
        // Hive fade
        float t = 0;
        while (t < 2.0f)
        {
            float alpha = Mathf.Clamp01(1.0f - t / 2f);
            foreach (Material m in hive.GetComponent<Renderer>().materials)
            {
                Color fadeColor = m.color;
                fadeColor.a = alpha;
                m.color = fadeColor;
            }
            yield return 0;
            t += Time.deltaTime;
        }
        
        // About hiveFadeDelay + 2 s have passed here, so this wait ends the 0.5 s sphere fade at
        // despawnTime; e.g. despawnTime 8 with hiveFadeDelay 3 waits 2.5 s.
        yield return new WaitForSeconds(despawnTime - 2.0f - hiveFadeDelay - 0.5f);
        // Sphere
        t = 0;
        while (t < 0.5f)
        {
            float alpha = Mathf.Clamp01(1.0f - t / 0.5f);
            Color fadeColor = Color.white;
            fadeColor.a = alpha;
            beeMaterial.color = fadeColor;
            yield return 0;
            t += Time.deltaTime;
        }
    }

    private void OnPool()
    {
        // Re-parents the hive so the next ResetObj can detach it again, and allows another bee
        // spawn on the roundabout level.
        if (GameManager.gameManager.currentLevel is Level_Roundabout)
        {
            (GameManager.gameManager.currentLevel as Level_Roundabout).canSpawnBee = true;
        }

        hive.transform.parent = transform;
        hive.transform.localPosition = Vector3.zero;
        CancelInvoke("ReevaluateTarget");
        StopCoroutine("Decay");
    }
    #endregion
}
