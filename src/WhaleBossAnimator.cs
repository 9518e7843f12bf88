/*
 * Forwards boss states from other code to Animator parameters and swaps between the open-mouth and
 * closed-mouth looks, which means toggling the jaw object and changing the main texture. Every
 * animator call first fetches the Animator if it is not cached yet, so these methods work even
 * before Start has run. Fire passes the shot on to challengeWhale.WhaleShoot when that reference
 * is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

[RequireComponent(typeof(Animator))]
public class WhaleBossAnimator : MonoBehaviour
{
    protected Animator animator;
    public GameObject jaw;
    public GameObject whaleTexture;
    public Texture openMouthTexture;
    public Texture closedMouthTexture;
    public ChallengeG07Whale challengeWhale;
    public bool forceStartSucking;

    private void Start()
    {
        animator = GetComponent<Animator>();

        // When forceStartSucking is set, the open-mouth look is shown at Start without touching
        // any animator parameter.
        if(forceStartSucking)
        {
            ShowJaw();
        }
    }

    public void ForceSuction(bool wBool)
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }

        // The trigger fires only for true. The delayed bools and the open jaw are applied in
        // either case.
        if(wBool)
        {
            animator.SetTrigger("forceSuction");
        }

        StartCoroutine(ForceSuctionIS());
        ShowJaw();
    }

    IEnumerator ForceSuctionIS()
    {
        // The suction and onPlatform bools are set one physics step after the call, not right
        // away.
        yield return new WaitForFixedUpdate();
        animator.SetBool("suction", true);
        animator.SetBool("onPlatform", true);

    }

    public void OnPlatform(bool active)
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetBool("onPlatform", active);
    }

    public void JumpAround(float jumpSpeed)
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetTrigger("jumpAround");
        animator.SetFloat("jumpSpeed", jumpSpeed);
    }

    public void Suction(bool active)
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetBool("suction", active);
    }

    public void Explode()
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetTrigger("explode");
        // Exploding also clears the suction bool.
        animator.SetBool("suction", false);
    }

    public void FireBlowHole(bool active)
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetBool("fireBlowHole", active);

    }

    public void Fire()
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }
        if (challengeWhale)
        {
            challengeWhale.WhaleShoot();
        }

    }

    /// <summary>
    /// The jaw's visibility and the texture change together, so the mouth always shows one
    /// consistent state.
    /// </summary>
    public void ShowJaw()
    {
        jaw.SetActive(true);
        whaleTexture.GetComponent<Renderer>().material.mainTexture = openMouthTexture;
    }
    public void HideJaw() {
        jaw.SetActive(false);
        whaleTexture.GetComponent<Renderer>().material.mainTexture = closedMouthTexture;
    }

    public void Die()
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }
        
        animator.SetBool("dead", true);
    }

}
