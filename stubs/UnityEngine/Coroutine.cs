// Stands in for UnityEngine's coroutine types: YieldInstruction, Coroutine, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, and the runner that resumes coroutines in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>Runs the coroutines: each is a stack of IEnumerators (a yielded IEnumerator runs nested).</summary>
	internal static class Coroutines
	{
		internal const int FixedPhase = 0, UpdatePhase = 1, EndOfFramePhase = 2;
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			running.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>Runs the coroutine up to its next yield and notes what it waits for.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, c.owner);
					Finish(c);
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
						Finish(c);
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitingFor = current;
				c.waitFrame = Time.frameCount;
				if (current is WaitForSeconds wait)
					c.waitUntil = Time.now + wait.seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		static bool Ready(Coroutine c, int phase)
		{
			object w = c.waitingFor;
			if (w is WaitForFixedUpdate)
				return phase == FixedPhase;
			if (w is WaitForEndOfFrame)
				return phase == EndOfFramePhase;
			if (phase != UpdatePhase || Time.frameCount <= c.waitFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.now >= c.waitUntil;
			if (w is Coroutine other)
				return other.done;
			if (w is AsyncOperation op)
				return op.isDone;
			return true;
		}

		/// <summary>Resumes every coroutine whose wait ends at this point of the frame.</summary>
		internal static void Resume(int phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done)
					continue;
				if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy)
					Finish(c);
				else if (Ready(c, phase))
					Advance(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)owner && which(c))
					Finish(c);
		}
	}

	/// <summary>Invoke and InvokeRepeating timers, in scaled time.</summary>
	internal static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string methodName;
			public double due;
			public float repeatRate;
		}

		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			entries.Add(new Entry { owner = owner, methodName = methodName, due = Time.now + time, repeatRate = repeatRate });
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			entries.RemoveAll(e => e.owner == (object)owner && (methodName == null || e.methodName == methodName));
		}

		internal static bool Has(MonoBehaviour owner, string methodName)
		{
			return entries.Exists(e => e.owner == (object)owner && (methodName == null || e.methodName == methodName));
		}

		internal static void Clear()
		{
			entries.Clear();
		}

		internal static void Run()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (!entries.Contains(e))
					continue;
				if (!Object.Alive(e.owner))
				{
					entries.Remove(e);
					continue;
				}
				if (Time.now < e.due)
					continue;
				if (e.repeatRate > 0f)
					e.due += e.repeatRate;
				else
					entries.Remove(e);
				Messages.Call(e.owner, e.methodName);
			}
		}
	}
}
