using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
public class GymCrowd : MonoBehaviour
{
	//To be stored this instances animator component
	protected Animator animator;
	public int CrossedLegsDuration = 90;
	public bool angryDad;
	public bool sitting;
	public Transform ass;
	bool matchTargetOnce;
	// Use this for initialization
	void Start()
	{
		//We will now save the GameObject's animator component
		//reference into the animator variable
		animator = GetComponent<Animator>();
		if(angryDad){
			animator.SetBool("angryDad", true);
		}
		if(sitting){
			animator.SetBool("sitting", true);
		}
		// Instances register here and are never removed, so null entries are pruned before use.
		gymCrowd.Add(this);
	}

	public static List<GymCrowd> gymCrowd = new List<GymCrowd>();
	
	// Update is called once per frame
	void Update()
	{

	}

	public static void StartCrowdStand(float duration){
		gymCrowd.RemoveAll(item => item == null);
		for(int a = 0; a < gymCrowd.Count; a++){
			if(gymCrowd[a].gameObject.activeInHierarchy){
				// Each member gets a duration within 0.8–1.2 times the given one so they do not
				// act in unison.
				gymCrowd[a].CrowdStand(duration * Random.Range(.8f, 1.2f));
			}
		}
	}

	public void CrowdStand(float duration){
	}

	public void GetAngry(){
		if(!animator){
			animator = GetComponent<Animator>();
		}
		animator.SetBool("angryDad", true);
	}

	public System.Collections.IEnumerator CrowdSitDelay(float duration){
		if(animator.GetBool("sitting")){

			//create thing so that not all happen at once
			animator.SetFloat("jumpBlend", Random.Range(0, 100));
			animator.SetBool("sitting", false);
			yield return new WaitForSeconds(duration);
			animator.SetBool("sitting", true);
		}
	}
}
