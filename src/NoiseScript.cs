/*
 * Moves the object down by speed each frame and wraps its local y between the two bounds. Each
 * frame it also picks one of eight texture rows at random.
 */
using UnityEngine;

public class NoiseScript : MonoBehaviour
{
	private float start = 10.67591f;
	private float end = -13.41514f;
	
	public float speed = 0.3f;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = transform.localPosition;
		pos.y -= speed;
		if(pos.y < end){
			pos.y = start;
		}else if(pos.y > start){
			pos.y = end;
		}
		
		transform.localPosition = pos;
		
		
		// The integer Range(0, 8) gives 0 to 7, so the offset is one of 0, 0.125, … 0.875.
		float offset = UnityEngine.Random.Range(0, 8)*0.125f;
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, offset));
	}
}
