/*
 * Pulses a tk2dSprite's alpha between minAlpha and maxAlpha on every physics step.
 */
using UnityEngine;

public class ColorFade : MonoBehaviour 
{
	public float maxAlpha;
	public float minAlpha;

	tk2dSprite graphics;


	// Use this for initialization
	void Start () 
	{
		graphics = GetComponent<tk2dSprite>();
	}
	
	void FixedUpdate () 
	{
		Color col = graphics.color;
		// abs(sin(2.25t)) repeats every pi/2.25 s, about 1.4 s; with min 0.2 and max 1 the alpha
		// swings from 0.2 to 1.0.
		col.a =  minAlpha + Mathf.Abs(Mathf.Sin(Time.time * 2.25f) * (maxAlpha - minAlpha));
		graphics.color = col;
	}
}
