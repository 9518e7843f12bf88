/*
 * Drives one boss hand's Animator with slam and fist poses and two kinds of clap, and keeps copies
 * of the pose flags for callers to query.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FinalBossHandAnimator : MonoBehaviour {
    /// <summary>
    /// Assigned in Start, so calling the pose or clap methods before then finds it null.
    /// </summary>
    protected Animator animator;

    public ChallengeG10SuperDemon challenge;

    public bool left = true;

    private bool slamming;
    private bool fisting;

    public bool IsSlamming() {
        return this.slamming;
    }

    public bool IsFisting() {
        return this.fisting;
    }

    void Start() {
        this.animator = GetComponent<Animator>();
    }

    public void SlamFlat(bool set) {
        this.animator.SetBool("SlamFlat", set);
        this.slamming = set;
    }

    public void ClapH(float outTime = 1.0f) {
        this.StartCoroutine("ClapHDelay", outTime);
    }

    /// <summary>
    /// A ClapH(2f) call fires ClapH now and ClapHIn two seconds later.
    /// </summary>
    IEnumerator ClapHDelay(float outTime) {
        this.animator.SetTrigger("ClapH");
        yield return new WaitForSeconds(outTime);
        this.animator.SetTrigger("ClapHIn");
    }

    public void ClapV() {
        this.animator.SetTrigger("ClapV");
    }

    public void Fist(bool set) {
        this.animator.SetBool("Fist", set);
        this.fisting = set;
    }

    public void FistPound() {
        // Passes this hand's side to the challenge.
        this.challenge.EnableFistTrigger(this.left);
    }
}
