/*
 * Drives the Animator's broken flag and openLid trigger, and plays a timed sequence of effect
 * objects. BreakSmoke starts the sequence, and a coroutine steps through it over about seven
 * seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class PoelsevognAnimator : MonoBehaviour
{
    protected Animator animator;

    public GameObject breakSmoke;
    public GameObject explosionSmoke;
    public GameObject explosionColors;

    public GameObject sausageWater;
    public GameObject waterParticles;
    public GameObject sausageParticles;

    /// <summary>
    /// Cached in Awake, which runs before any Start, so other scripts may call these methods from
    /// their own Start.
    /// </summary>
    void Awake ()
    {
        animator = GetComponent<Animator>();
    }
    /// <summary>
    /// Set broken animation.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void Broken (bool state = true)
    {
        animator.SetBool("broken", state);
    }
    public void BreakSmoke ()
    {
        // Does nothing unless breakSmoke is assigned.
        if (breakSmoke)
        {
            explosionColors.SetActive(true);
            sausageParticles.SetActive(true);
            StartCoroutine("BreakSmokeStop");
        }
    }
    /// <summary>
    /// The waits of 0.05, 0.15, 2.2 and 4.6 seconds add up, so the last three objects turn off 7
    /// seconds after the start.
    /// </summary>
    IEnumerator BreakSmokeStop ()
    {
        yield return new WaitForSeconds(0.05f);
        explosionSmoke.SetActive(true);
        waterParticles.SetActive(true);
        yield return new WaitForSeconds(0.15f);
        breakSmoke.SetActive(true);
        yield return new WaitForSeconds(2.2f);
        breakSmoke.SetActive(false);
        explosionSmoke.SetActive(false);
        explosionColors.SetActive(false);
        yield return new WaitForSeconds(4.6f);
        sausageWater.SetActive(false);
        waterParticles.SetActive(false);
        sausageParticles.SetActive(false);
    }
    public void OpenLid()
    {
        
        animator.SetTrigger("openLid");
    }
}
