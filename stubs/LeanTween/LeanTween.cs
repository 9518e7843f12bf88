// Stands in for LeanTween (the LeanTween tweening library): starts, runs and cancels the game's tweens in the frame loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens of position, rotation and scale. Each call returns an LTDescr to chain setters on; a hidden
/// runner object advances every tween once a frame, whether or not its object is active, and drops
/// the tweens of destroyed objects.
/// </summary>
public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static Runner runner;
	static int lastId;

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Move, to, time); }

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocal, to, time); }

	public static LTDescr moveY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveY, new Vector3(to, 0f, 0f), time); }

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time); }

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocalY, new Vector3(to, 0f, 0f), time); }

	/// <summary>Turns to the given world euler angles.</summary>
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Rotate, to, time); }

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.RotateLocal, to, time); }

	/// <summary>Turns the world euler angle around y.</summary>
	public static LTDescr rotateY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.RotateY, new Vector3(to, 0f, 0f), time); }

	/// <summary>Tweens the local scale.</summary>
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Scale, to, time); }

	/// <summary>Stops every tween of the object where it stands, without completing it.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr d in tweens)
			if (d.gameObject == gameObject)
				d.cancelled = true;
		tweens.RemoveAll(d => d.cancelled);
	}

	/// <summary>Stops the object's tween with this uniqueId.</summary>
	public static void cancel(GameObject gameObject, int uniqueId)
	{
		foreach (LTDescr d in tweens)
			if (d.gameObject == gameObject && d.uniqueId == uniqueId)
				d.cancelled = true;
		tweens.RemoveAll(d => d.cancelled);
	}

	static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time)
	{
		if (runner == null)
		{
			// First use, or the engine was reset and took the runner with it.
			tweens.Clear();
			GameObject holder = new GameObject("~LeanTween");
			Object.DontDestroyOnLoad(holder);
			runner = holder.AddComponent<Runner>();
		}
		LTDescr d = new LTDescr();
		d.uniqueId = ++lastId;
		d.gameObject = gameObject;
		d.trans = gameObject.transform;
		d.kind = kind;
		d.to = to;
		d.time = time;
		tweens.Add(d);
		return d;
	}

	/// <summary>Advances every tween once a frame; tweens added during the frame start on the next.</summary>
	class Runner : MonoBehaviour
	{
		void Update()
		{
			foreach (LTDescr d in tweens.ToArray())
			{
				if (d.cancelled || !d.Advance())
					continue;
				d.cancelled = true;
				tweens.Remove(d);
				if (d.trans != null)
					d.Complete();
			}
		}
	}
}
