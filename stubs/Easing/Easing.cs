// Part of the tweening stand-ins (LeanTween and iTween): the easing curves both libraries name.
using System;
using UnityEngine;

/// <summary>
/// The easing curves, Penner's equations on t from 0 to 1, by the name the tweening libraries give
/// them. Each "in" curve is mirrored for "out" and joined for "in-out".
/// </summary>
internal static class Easing
{
	internal static float Ease(string name, float t)
	{
		switch (name)
		{
			case "easeInQuad": return Quad(t);
			case "easeOutQuad": return Out(Quad, t);
			case "easeInOutQuad": return InOut(Quad, t);
			case "easeInCubic": return Cubic(t);
			case "easeOutCubic": return Out(Cubic, t);
			case "easeInOutCubic": return InOut(Cubic, t);
			case "easeOutQuart": return Out(Quart, t);
			case "easeInOutQuart": return InOut(Quart, t);
			case "easeInSine": return Sine(t);
			case "easeOutSine": return Out(Sine, t);
			case "easeInOutSine": return InOut(Sine, t);
			case "easeInExpo": return Expo(t);
			case "easeOutExpo": return Out(Expo, t);
			case "easeInOutExpo": return InOut(Expo, t);
			case "easeOutCirc": return Out(Circ, t);
			case "easeInOutCirc": return InOut(Circ, t);
			case "easeInBack": return Back(t);
			case "easeOutBack": return Out(Back, t);
			case "easeOutBounce": return Out(Bounce, t);
			case "easeInOutBounce": return InOut(Bounce, t);
			case "easeInElastic": return Elastic(t);
			case "easeOutElastic": return Out(Elastic, t);
			case "easeSpring":
			case "spring": return Spring(t);
			default: return t;
		}
	}

	static float Out(Func<float, float> easeIn, float t) { return 1f - easeIn(1f - t); }
	static float InOut(Func<float, float> easeIn, float t) { return t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f; }
	static float Quad(float t) { return t * t; }
	static float Cubic(float t) { return t * t * t; }
	static float Quart(float t) { return t * t * t * t; }
	static float Sine(float t) { return 1f - Mathf.Cos(t * Mathf.PI / 2f); }
	static float Expo(float t) { return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f); }
	static float Circ(float t) { return 1f - Mathf.Sqrt(1f - t * t); }
	static float Back(float t) { return 2.70158f * t * t * t - 1.70158f * t * t; }

	static float Elastic(float t)
	{
		if (t <= 0f || t >= 1f)
			return t <= 0f ? 0f : 1f;
		return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * 2f * Mathf.PI / 3f);
	}

	/// <summary>Bounce in: the mirror of the four falling parabolas of bounce out.</summary>
	static float Bounce(float t)
	{
		t = 1f - t;
		float b;
		if (t < 1f / 2.75f) b = 7.5625f * t * t;
		else if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; b = 7.5625f * t * t + 0.75f; }
		else if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; b = 7.5625f * t * t + 0.9375f; }
		else { t -= 2.625f / 2.75f; b = 7.5625f * t * t + 0.984375f; }
		return 1f - b;
	}

	/// <summary>Overshoots the target and settles on it in a damped swing.</summary>
	static float Spring(float t) { return 1f - Mathf.Pow(1f - t, 3f) * Mathf.Cos(3f * Mathf.PI * t); }
}
