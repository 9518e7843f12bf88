/*
 * Drifts an object by speedX and speedY per second in world space and wraps it in local space:
 * past x 60 it jumps back 200, below y -25 it moves up 100.
 */
using UnityEngine;

public class MoveHorizontally : MonoBehaviour {

    public float speedY;
    public float speedX = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.position += new Vector3(speedX * Time.deltaTime, speedY * Time.deltaTime, 0f);
        if (transform.localPosition.x > 60)
            transform.localPosition -= new Vector3(200, 0, 0);

        if (transform.localPosition.y < -25)
            transform.localPosition += new Vector3(0, 100, 0);
    }
}
