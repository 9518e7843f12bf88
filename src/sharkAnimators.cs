/*
 * Plays the shark fin, head and push-up animations together and shows a sand particle for two
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SharkAnimators : MonoBehaviour {

    public GameObject SharkFin;

    public GameObject SharkHead;

    public GameObject SandParticle;

    public GameObject SharkPushUpParent;

    public bool test;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // While test is set, this fires all the triggers and starts another StopEffects every
        // frame.
        if(test)
        {
            SharkUp();
        }
	}

    public void SharkUp()
    {
        SharkFin.GetComponent<Animator>().SetTrigger("down");
        SharkHead.GetComponent<Animator>().SetTrigger("up");
        SharkPushUpParent.GetComponent<Animator>().SetTrigger("start");
        SandParticle.SetActive(true);
        StartCoroutine("StopEffects");

    }

    IEnumerator StopEffects()
    {
        yield return new WaitForSeconds(2.0f);
        SandParticle.SetActive(false);

    }
}
