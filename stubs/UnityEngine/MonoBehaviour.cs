// Stands in for UnityEngine.MonoBehaviour: the base of every script, with its lifecycle state,
// coroutines and Invoke timers (run by EngineHost's frame loop).
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Coroutine and Invoke calls pass this script to the shared Coroutines and Invokes helpers;
	/// each StopCoroutine overload stops those matching its enumerator, handle or starting method
	/// name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled, fieldsCompleted, awakePending;
		/// <summary>Reference fields a scene builder left empty (EngineHost.LeaveEmpty).</summary>
		internal System.Collections.Generic.HashSet<string> leftEmpty;

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			IEnumerator routine = Messages.CallForEnumerator(this, methodName, value);
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, c => c.root == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Invokes.Add(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invokes.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invokes.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invokes.Cancel(this, methodName);
		}

		public bool IsInvoking()
		{
			return Invokes.Has(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Invokes.Has(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
