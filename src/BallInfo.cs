/*
 * Carries per-throw state for a ball: who threw it and from where, its bounces and curve, and hit
 * and kill counters that the announcer reads and updates. SetCaster or Start records the throw
 * position, AddBounce and CurveBall mark the shot as not clean, and ResetObj clears the state so
 * the ball can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallInfo : MonoBehaviour {

    public PlayerMove caster;
    public Vector3 casterPos;
    public GameObject target;

    public bool bCurveball;
    public int bounce;
    public List<Vector3> bounces = new List<Vector3>();

    public bool cleanShoot = true;

    public int hits;
    public int kills;
    Rigidbody this_rigidbody;

    public void ResetObj() {
        this.caster = null;
        this.target = null;
        this.bCurveball = false;
        this.bounce = 0;
        this.hits = 0;
        this.kills = 0;
        this.bounces = new List<Vector3>();
        this.cleanShoot = true;
    }

    void Start() {
        this_rigidbody = this.GetComponent<Rigidbody>();
        if (caster != null) {
            casterPos = caster.transform.position;
            cleanShoot = true;
        }
    }

    public void SetCaster(PlayerMove c) {
        caster = c;
        casterPos = caster.transform.position;
        cleanShoot = true;
    }

    public void AddBounce(Vector3 pos) {
        bounce += 1;
        cleanShoot = false;
        // Keeps at most the first four bounce positions, while bounce keeps counting.
        if (bounces.Count < 4) {
            bounces.Add(pos);
        }
    }

    public void CurveBall() {
        bCurveball = true;
        cleanShoot = false;
    }

    /// <summary>
    /// Relies on the Rigidbody cached in Start, so Start must have run first.
    /// </summary>
    public float GetSpeed() {
        return this_rigidbody.velocity.magnitude;
    }

}
