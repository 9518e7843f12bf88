// Stands in for UnityEngine.Component: the base of everything placed on a GameObject, with the
// shortcuts to its object's transform, tag, component lookups and messages.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Component, this stub has no TryGetComponent, no GetComponentsInParent that
	/// takes a Type, and no GetComponents overloads that fill a List, so only the lookups declared
	/// here are available.
	/// </summary>
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		/// <summary>Called when the object becomes active in the hierarchy (for engine components that react to it).</summary>
		internal virtual void OnHostActivated()
		{
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return owner.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return owner.GetComponents(type);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return owner.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return owner.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return owner.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type type)
		{
			return owner.GetComponentInParent(type);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return owner.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			owner.SendMessage(methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			owner.SendMessageUpwards(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			owner.BroadcastMessage(methodName, options);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
