// Stands in for iTween (the iTween tweening library): the tweens the game starts by Hash arguments, run in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens described by a Hashtable of named arguments (see Hash). A hidden runner object advances them
/// once a frame; a tween waits while its object is inactive and is dropped with it. A tween that starts
/// stops the older tweens of the same method on its object. Callbacks go by SendMessage.
/// Defaults: "time" 1 s, "easetype" easeOutExpo (shakes and punches die away linearly), world space,
/// "movetopath" true (a path starts from where the object is).
/// </summary>
public static class iTween
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutExpo,
		easeInBack,
		easeOutBounce,
		easeInOutBounce,
		easeInElastic,
		easeOutElastic,
		spring
	}

	public enum LoopType
	{
		none,
		/// <summary>Back and forth without end.</summary>
		pingPong
	}

	enum Method { MoveTo, MoveFrom, MoveBy, RotateTo, RotateBy, ScaleTo, ScaleFrom, ScaleBy, ValueTo, ShakePosition, ShakeRotation, ShakeScale, PunchRotation }

	static readonly List<Tween> tweens = new List<Tween>();
	static Runner runner;

	/// <summary>
	/// Makes the argument table from alternating names and values; names are not case sensitive.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return table;
	}

	/// <summary>Moves to "position" (or "x", "y", "z"), or along "path", in world space or "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Add(target, Method.MoveTo, args); }

	public static void MoveTo(GameObject target, Vector3 position, float time) { Add(target, Method.MoveTo, Hash("position", position, "time", time)); }

	/// <summary>Jumps to the given position and moves back to where the object was.</summary>
	public static void MoveFrom(GameObject target, Hashtable args) { Add(target, Method.MoveFrom, args); }

	/// <summary>Moves by "amount" (or "x", "y", "z") along the object's own axes.</summary>
	public static void MoveBy(GameObject target, Hashtable args) { Add(target, Method.MoveBy, args); }

	/// <summary>Called every frame: eases the object toward the position, arriving in the given time.</summary>
	public static void MoveUpdate(GameObject target, Vector3 position, float time)
	{
		Transform tr = target.transform;
		tr.position = Vector3.Lerp(tr.position, position, time > 0f ? Time.deltaTime / time : 1f);
	}

	/// <summary>Turns to the euler angles "rotation" (or "x", "y", "z"), the short way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { Add(target, Method.RotateTo, args); }

	public static void RotateTo(GameObject target, Vector3 rotation, float time) { Add(target, Method.RotateTo, Hash("rotation", rotation, "time", time)); }

	/// <summary>Turns about the object's own axes by "amount" (or "x", "y", "z") whole turns.</summary>
	public static void RotateBy(GameObject target, Hashtable args) { Add(target, Method.RotateBy, args); }

	/// <summary>Tweens the local scale to "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, Method.ScaleTo, args); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Add(target, Method.ScaleTo, Hash("scale", scale, "time", time)); }

	/// <summary>Jumps to the local scale "scale" and tweens back to the present one.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args) { Add(target, Method.ScaleFrom, args); }

	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { Add(target, Method.ScaleFrom, Hash("scale", scale, "time", time)); }

	/// <summary>Multiplies the local scale by "amount".</summary>
	public static void ScaleBy(GameObject target, Hashtable args) { Add(target, Method.ScaleBy, args); }

	/// <summary>Shakes the position randomly by up to the amount per axis, dying away over the time.</summary>
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Add(target, Method.ShakePosition, Hash("amount", amount, "time", time)); }

	/// <summary>Shakes the local rotation by up to "amount" degrees per axis, dying away.</summary>
	public static void ShakeRotation(GameObject target, Hashtable args) { Add(target, Method.ShakeRotation, args); }

	public static void ShakeRotation(GameObject target, Vector3 amount, float time) { Add(target, Method.ShakeRotation, Hash("amount", amount, "time", time)); }

	/// <summary>Shakes the local scale by up to "amount" per axis, dying away.</summary>
	public static void ShakeScale(GameObject target, Hashtable args) { Add(target, Method.ShakeScale, args); }

	/// <summary>Knocks the local rotation by the amount in degrees and lets it swing back.</summary>
	public static void PunchRotation(GameObject target, Vector3 amount, float time) { Add(target, Method.PunchRotation, Hash("amount", amount, "time", time)); }

	/// <summary>Tweens a number from "from" to "to", sending it to "onupdate" each frame.</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Add(target, Method.ValueTo, args); }

	/// <summary>Stops every tween of the object where it stands, without completing it.</summary>
	public static void Stop(GameObject target)
	{
		foreach (Tween t in tweens)
			if (t.gameObject == target)
				t.stopped = true;
		tweens.RemoveAll(t => t.stopped);
	}

	static void Add(GameObject target, Method method, Hashtable args)
	{
		if (runner == null)
		{
			// First use, or the engine was reset and took the runner with it.
			tweens.Clear();
			GameObject holder = new GameObject("~iTween");
			UnityEngine.Object.DontDestroyOnLoad(holder);
			runner = holder.AddComponent<Runner>();
		}
		Tween t = new Tween();
		t.gameObject = target;
		t.tr = target.transform;
		t.method = method;
		t.args = args;
		t.delay = Number(args, "delay", 0f);
		object ease = args["easetype"];
		if (ease is string)
			t.ease = (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true);
		else if (ease is EaseType)
			t.ease = (EaseType)ease;
		else
			t.ease = method >= Method.ShakePosition ? EaseType.linear : EaseType.easeOutExpo;
		t.pingPong = args["looptype"] is LoopType && (LoopType)args["looptype"] == LoopType.pingPong;
		t.unscaled = Flag(args, "ignoretimescale", false);
		t.local = Flag(args, "islocal", false);
		tweens.Add(t);
	}

	static float Number(Hashtable args, string key, float fallback) { return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback; }

	static bool Flag(Hashtable args, string key, bool fallback) { return args.Contains(key) ? (bool)args[key] : fallback; }

	/// <summary>The vector under key (else start), with "x", "y", "z" replacing single axes.</summary>
	static Vector3 Target(Hashtable args, string key, Vector3 start)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : start;
		v.x = Number(args, "x", v.x);
		v.y = Number(args, "y", v.y);
		v.z = Number(args, "z", v.z);
		return v;
	}

	class Tween
	{
		public GameObject gameObject;
		public Transform tr;
		public Method method;
		public Hashtable args;
		public float delay, time, elapsed;
		public EaseType ease;
		public bool started, stopped, pingPong, unscaled, local, orient;
		Vector3 from, to, last;
		Vector3[] path;
		Quaternion baseRotation;

		/// <summary>Reads the start values when the delay is over.</summary>
		public void Begin()
		{
			float length = 0f;
			Vector3 position = local ? tr.localPosition : tr.position;
			switch (method)
			{
				case Method.MoveTo:
					if (args.Contains("path"))
					{
						List<Vector3> points = new List<Vector3>((Vector3[])args["path"]);
						if (Flag(args, "movetopath", true) && points[0] != tr.position)
							points.Insert(0, tr.position);
						path = points.ToArray();
						for (int i = 1; i < path.Length; i++)
							length += (path[i] - path[i - 1]).magnitude;
					}
					from = position;
					to = Target(args, "position", position);
					orient = Flag(args, "orienttopath", false);
					break;
				case Method.MoveFrom:
					from = Target(args, "position", position);
					to = position;
					break;
				case Method.MoveBy:
				case Method.RotateBy:
					to = Target(args, "amount", Vector3.zero) * (method == Method.RotateBy ? 360f : 1f);
					break;
				case Method.RotateTo:
					from = local ? tr.localEulerAngles : tr.eulerAngles;
					to = Target(args, "rotation", from);
					to = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
					break;
				case Method.ScaleTo:
					from = tr.localScale;
					to = Target(args, "scale", from);
					break;
				case Method.ScaleFrom:
					to = tr.localScale;
					from = Target(args, "scale", to);
					break;
				case Method.ScaleBy:
					from = tr.localScale;
					to = Vector3.Scale(from, Target(args, "amount", Vector3.one));
					break;
				case Method.ValueTo:
					from = new Vector3(Number(args, "from", 0f), 0f, 0f);
					to = new Vector3(Number(args, "to", 0f), 0f, 0f);
					break;
				default:
					// Shakes and punches: from holds the position or scale to shake about.
					from = method == Method.ShakePosition ? tr.position : tr.localScale;
					baseRotation = tr.localRotation;
					to = Target(args, "amount", Vector3.zero);
					break;
			}
			if (path == null)
				length = (to - from).magnitude;
			time = args.Contains("speed") ? length / Number(args, "speed", 1f) : Number(args, "time", 1f);
		}

		/// <summary>Puts the object at eased progress e of the tween.</summary>
		public void Apply(float e)
		{
			Vector3 v = from + (to - from) * e;
			switch (method)
			{
				case Method.MoveTo:
				case Method.MoveFrom:
					Vector3 before = tr.position;
					if (path != null) tr.position = PathPoint(path, e);
					else if (local) tr.localPosition = v;
					else tr.position = v;
					if (orient && tr.position != before)
						tr.rotation = Quaternion.LookRotation(tr.position - before);
					break;
				case Method.MoveBy:
					tr.Translate(v - last);
					last = v;
					break;
				case Method.RotateBy:
					tr.Rotate(v - last);
					last = v;
					break;
				case Method.RotateTo:
					if (local) tr.localEulerAngles = v;
					else tr.eulerAngles = v;
					break;
				case Method.ScaleTo:
				case Method.ScaleFrom:
				case Method.ScaleBy:
					tr.localScale = v;
					break;
				case Method.ValueTo:
					Send("onupdate", v.x);
					break;
				case Method.ShakePosition:
					tr.position = from + Shake(to * (1f - e));
					break;
				case Method.ShakeScale:
					tr.localScale = from + Shake(to * (1f - e));
					break;
				case Method.ShakeRotation:
					tr.localRotation = baseRotation * Quaternion.Euler(Shake(to * (1f - e)));
					break;
				case Method.PunchRotation:
					// Swings past zero and dies away: (1 - e) sin(5 pi e) is 0 at both ends.
					tr.localRotation = baseRotation * Quaternion.Euler(to * ((1f - e) * Mathf.Sin(5f * Mathf.PI * e)));
					break;
			}
		}

		/// <summary>Back and forth: the target becomes the start.</summary>
		public void Turn()
		{
			Vector3 turn = from;
			from = to;
			to = turn;
		}

		/// <summary>Sends the callback named under key to the object under key + "target" (else the tweened one).</summary>
		public void Send(string key, object value)
		{
			string name = args[key] as string;
			GameObject target = args[key + "target"] as GameObject ?? gameObject;
			if (name == null || target == null)
				return;
			if (value == null)
				target.SendMessage(name, SendMessageOptions.DontRequireReceiver);
			else
				target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	static Vector3 Shake(Vector3 amount)
	{
		return new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
	}

	/// <summary>A point of the Catmull-Rom curve through the path points, u from 0 (first) to 1 (last).</summary>
	static Vector3 PathPoint(Vector3[] p, float u)
	{
		int n = p.Length - 1;
		if (n < 1)
			return p[0];
		float s = u * n;
		int i = Mathf.Clamp((int)Mathf.Floor(s), 0, n - 1);
		float f = s - i;
		Vector3 a = p[Mathf.Max(i - 1, 0)], b = p[i], c = p[i + 1], d = p[Mathf.Min(i + 2, n)];
		return 0.5f * (2f * b + (c - a) * f + (2f * a - 5f * b + 4f * c - d) * (f * f) + (3f * b - a - 3f * c + d) * (f * f * f));
	}

	/// <summary>The angle equal to to that is nearest from, so a rotation turns the short way.</summary>
	static float Closest(float from, float to)
	{
		return from + Mathf.DeltaAngle(from, to);
	}

	/// <summary>The easing curve the type names.</summary>
	static float Ease(EaseType type, float t)
	{
		return Easing.Ease(type.ToString(), t);
	}

	/// <summary>Advances every tween once a frame; tweens added during the frame start on the next.</summary>
	class Runner : MonoBehaviour
	{
		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.stopped)
					continue;
				if (t.gameObject == null)
				{
					t.stopped = true;
					tweens.Remove(t);
					continue;
				}
				if (!t.gameObject.activeInHierarchy)
					continue;
				float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				if (!t.started)
				{
					t.delay -= dt;
					if (t.delay > 0.0001f)
						continue;
					t.started = true;
					foreach (Tween other in tweens)
						if (other != t && other.started && other.method == t.method && other.gameObject == t.gameObject)
							other.stopped = true;
					tweens.RemoveAll(o => o.stopped);
					t.Begin();
					// The part of this frame after the delay.
					t.elapsed = -t.delay;
				}
				else
					t.elapsed += dt;
				if (t.elapsed < t.time - 0.0001f)
				{
					t.Apply(Ease(t.ease, t.elapsed / t.time));
					continue;
				}
				t.Apply(1f);
				if (t.pingPong)
				{
					t.elapsed = Mathf.Max(t.elapsed - t.time, 0f);
					t.Turn();
					continue;
				}
				t.stopped = true;
				tweens.Remove(t);
				t.Send("oncomplete", t.args["oncompleteparams"]);
			}
		}
	}
}
