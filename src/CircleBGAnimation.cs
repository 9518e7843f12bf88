/*
 * Staggers the background circle animations. On Start it sets the background's Default clip speed
 * and stops all ten circle animations. A coroutine then starts the circles one per second in
 * order, so circle10 begins nine seconds after circle01. Each object needs an Animation component
 * holding a clip named Default.
 */
using UnityEngine;
using System.Collections;

public class CircleBGAnimation : MonoBehaviour {

    public GameObject bg;
    public GameObject circle01;
    public GameObject circle02;
    public GameObject circle03;
    public GameObject circle04;
    public GameObject circle05;
    public GameObject circle06;
    public GameObject circle07;
    public GameObject circle08;
    public GameObject circle09;
    public GameObject circle10;
    public float speed;

    private void Start() {
        // Indexing by "Default" reaches that clip's state, so speed scales its playback rate: 2
        // doubles it and 0.5 halves it.
        bg.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        // Stopping every circle first keeps any that play on their own from running out of step
        // before the staggered sequence reaches them.
        circle01.GetComponent<Animation>().Stop();
        circle02.GetComponent<Animation>().Stop();
        circle03.GetComponent<Animation>().Stop();
        circle04.GetComponent<Animation>().Stop();
        circle05.GetComponent<Animation>().Stop();
        circle06.GetComponent<Animation>().Stop();
        circle07.GetComponent<Animation>().Stop();
        circle08.GetComponent<Animation>().Stop();
        circle09.GetComponent<Animation>().Stop();
        circle10.GetComponent<Animation>().Stop();

        // Started by name, so the string form of StopCoroutine can also stop it.
        StartCoroutine("GoCircles");
    }

    private IEnumerator GoCircles() {
        // Speed is set just before each Play, so each circle uses the value speed holds when its
        // turn comes. WaitForSeconds runs on scaled time, so a paused game also holds back the
        // next circle.
        circle01.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle01.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle02.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle02.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle03.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle03.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle04.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle04.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle05.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle05.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle06.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle06.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle07.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle07.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle08.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle08.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle09.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle09.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        circle10.GetComponent<Animation>().GetComponent<Animation>()["Default"].speed = speed;
        circle10.GetComponent<Animation>().Play();
    }

}
