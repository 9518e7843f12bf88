// Stands in for LeanTween's LTDescr (the LeanTween tweening library): one running tween and the setters the game chains on it.
using System;
using UnityEngine;

/// <summary>
/// One tween of a transform value, made by a LeanTween call and advanced each frame by LeanTween's runner.
/// </summary>
public class LTDescr
{
	internal enum Kind { Move, MoveLocal, MoveY, MoveLocalX, MoveLocalY, Rotate, RotateLocal, RotateY, Scale }

	/// <summary>Id to cancel this tween alone with LeanTween.cancel(gameObject, uniqueId).</summary>
	public int uniqueId;

	internal GameObject gameObject;
	internal Transform trans;
	internal Kind kind;
	internal Vector3 from, to;
	internal float time, delay, passed;
	internal bool started, unscaled, pingPong, cancelled;
	internal LeanTweenType ease = LeanTweenType.linear;
	Action onComplete;
	Action<object> onCompleteParam;
	object completeParam;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

	public LTDescr setDelay(float seconds) { delay = seconds; return this; }

	/// <summary>Runs the tween on unscaled time, so it moves while Time.timeScale is 0.</summary>
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { unscaled = useUnScaledTime; return this; }

	/// <summary>Goes to the target and back again, without end.</summary>
	public LTDescr setLoopPingPong() { pingPong = true; return this; }

	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
	{
		this.onCompleteParam = onComplete;
		completeParam = onCompleteParam;
		return this;
	}

	/// <summary>
	/// Advances the tween by one frame; true when it has ended.
	/// </summary>
	internal bool Advance()
	{
		if (trans == null)
			return true;
		float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0.0001f)
				return false;
			started = true;
			Begin();
			// The part of this frame after the delay.
			passed = -delay;
		}
		else
			passed += dt;
		if (passed < time - 0.0001f)
		{
			Apply(Ease(ease, passed / time));
			return false;
		}
		Apply(1f);
		if (pingPong)
		{
			passed = Mathf.Max(passed - time, 0f);
			Vector3 turn = from;
			from = to;
			to = turn;
			return false;
		}
		return true;
	}

	internal void Complete()
	{
		if (onComplete != null)
			onComplete();
		if (onCompleteParam != null)
			onCompleteParam(completeParam);
	}

	/// <summary>Takes the start value from the transform when the delay is over; rotations turn the short way.</summary>
	void Begin()
	{
		switch (kind)
		{
			case Kind.Move: from = trans.position; break;
			case Kind.MoveLocal: from = trans.localPosition; break;
			case Kind.MoveY: from = new Vector3(trans.position.y, 0f, 0f); break;
			case Kind.MoveLocalX: from = new Vector3(trans.localPosition.x, 0f, 0f); break;
			case Kind.MoveLocalY: from = new Vector3(trans.localPosition.y, 0f, 0f); break;
			case Kind.Rotate: from = trans.eulerAngles; break;
			case Kind.RotateLocal: from = trans.localEulerAngles; break;
			case Kind.RotateY: from = new Vector3(trans.eulerAngles.y, 0f, 0f); break;
			case Kind.Scale: from = trans.localScale; break;
		}
		if (kind == Kind.Rotate || kind == Kind.RotateLocal || kind == Kind.RotateY)
			to = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
	}

	void Apply(float e)
	{
		Vector3 v = from + (to - from) * e;
		Vector3 p;
		switch (kind)
		{
			case Kind.Move: trans.position = v; break;
			case Kind.MoveLocal: trans.localPosition = v; break;
			case Kind.MoveY: p = trans.position; p.y = v.x; trans.position = p; break;
			case Kind.MoveLocalX: p = trans.localPosition; p.x = v.x; trans.localPosition = p; break;
			case Kind.MoveLocalY: p = trans.localPosition; p.y = v.x; trans.localPosition = p; break;
			case Kind.Rotate: trans.eulerAngles = v; break;
			case Kind.RotateLocal: trans.localEulerAngles = v; break;
			case Kind.RotateY: p = trans.eulerAngles; p.y = v.x; trans.eulerAngles = p; break;
			case Kind.Scale: trans.localScale = v; break;
		}
	}

	/// <summary>The angle equal to to that is nearest from, so a rotation turns the short way.</summary>
	static float Closest(float from, float to)
	{
		return from + Mathf.DeltaAngle(from, to);
	}

	/// <summary>The easing curve the type names.</summary>
	internal static float Ease(LeanTweenType type, float t)
	{
		return Easing.Ease(type.ToString(), t);
	}
}
