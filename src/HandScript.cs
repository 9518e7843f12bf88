/*
 * Plays a hand animation with a ground shadow that follows the hand, sounds once, and destroys
 * itself after 7.5 seconds, starting one camera shake 2.58 seconds in.
 */
using UnityEngine;

public class HandScript : MonoBehaviour {

    private Transform shadow;
    public Transform hand;

    private float startTime = 0;
    private float shakeTime = 2.58f;
    public SoundScript s_Hand;

	void Start () {
        // Plays the "Take 001" clip at 70% speed.
        transform.FindChild("handObj").GetComponent<Animation>().GetComponent<Animation>()["Take 001"].speed = 0.7f;
        shadow = transform.FindChild("handshadow");

	    Destroy(gameObject,7.5f);

        s_Hand.PlaySound();
        startTime = Time.time;
	}
	
	void Update () {
        // The shadow sits flat at height 0.1 under the hand, shifted 2 units back on its local z.
        shadow.position = new Vector3(hand.position.x, 0.1f, hand.position.z);
        shadow.localPosition += new Vector3(0, 0, -2);
        shadow.eulerAngles = new Vector3(270, hand.eulerAngles.y, hand.eulerAngles.z);
        // The shadow grows as the hand rises: at hand height 50 it is 1.5 times its base scale.
        shadow.localScale = new Vector3(15.66934f, 15.66934f, 15.66934f) * (1 + hand.position.y / 100);
        Color shadowAlpha = shadow.GetComponent<Renderer>().material.GetColor("_Color");
        // Opacity is 0.5 at ground level and reaches 0 at height 25; for example, at height 10 it
        // is 0.3. Below -1 the shadow is hidden.
        shadowAlpha.a = 0.5f - hand.position.y / 50;
        if (hand.position.y<-1)
            shadowAlpha.a = 0;
        shadow.GetComponent<Renderer>().material.SetColor("_Color", shadowAlpha);

        if (Time.time > startTime + shakeTime)
        {
            // Moving shakeTime out to 100 seconds puts the next shake beyond the object's 7.5
            // second life, so the shake fires once.
            shakeTime = 100;
            CameraScript.cameraScript.StartShake(0f, 5f);
        }
    }
}
