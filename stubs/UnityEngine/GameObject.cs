// Stands in for UnityEngine.GameObject: a named object in the hierarchy with its components, active
// state, tag and layer, component lookups (with the stand-in objects' blanks made on demand) and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps an object's components in a list whose first entry is its Transform, works out active
	/// state by walking up the parents, and answers lookups, messages and finds by scanning that
	/// list, the children and the host's registry of objects.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		/// <summary>activeInHierarchy as last seen by EngineHost.RefreshTree.</summary>
		internal bool activeInHierarchyBefore;
		string tagName = "Untagged";
		internal bool dontDestroyOnLoad;
		/// <summary>Stands for missing scene or prefab content: answers missing lookups with blanks.</summary>
		internal bool standIn;
		/// <summary>For a placeholder: the object whose field it fills; it lives as long as that one's scene.</summary>
		internal GameObject placeholderOwner;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			EngineHost.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return activeFlag && ((object)p == null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value)
				return;
			activeFlag = value;
			EngineHost.RefreshTree(this);
		}

		public string tag
		{
			get { return tagName; }
			// Any string is kept, unlike Unity, which throws for a tag not defined in the project.
			set { tagName = value; }
		}

		/// <summary>
		/// Any number is kept, unlike Unity, which refuses a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			// Only the first type named by each RequireComponent is added, unlike Unity, which
			// also adds the second and third.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (FindComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour mb && standIn && !EngineHost.Building)
				Placeholders.Complete(mb);
			EngineHost.Refresh(c);
			return c;
		}

		/// <summary>Places a made component on this object, its lifecycle not yet run.</summary>
		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
				EngineHost.behaviours.Add(mb);
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		/// <summary>FindComponent, or on a stand-in object a blank engine component made on demand.</summary>
		internal Component FindOrMake(Type type)
		{
			return FindComponent(type) ?? Placeholders.MakeOnDemand(this, type);
		}

		public T GetComponent<T>()
		{
			return (T)(object)FindOrMake(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return FindOrMake(type);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			Collect(typeof(T), false, true, result);
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			Collect(type, false, true, result);
			return result.ToArray();
		}

		void Collect<T>(Type type, bool children, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !activeInHierarchy && children)
				return;
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					result.Add((T)(object)c);
			if (children)
				foreach (Transform child in transform.children)
					child.gameObject.Collect(type, true, includeInactive, result);
		}

		internal Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return null;
			Component found = FindComponent(type);
			if (found != null)
				return found;
			foreach (Transform child in transform.children)
			{
				found = child.gameObject.FindInChildren(type, includeInactive);
				if (found != null)
					return found;
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return FindInChildren(type, includeInactive) ?? Placeholders.MakeOnDemand(this, type);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			Collect(typeof(T), true, includeInactive, result);
			return result.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			Collect(type, true, includeInactive, result);
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; (object)t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy)
				{
					Component found = t.gameObject.FindComponent(type);
					if (found != null)
						return found;
				}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			for (Transform t = transform; (object)t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					t.gameObject.Collect(typeof(T), false, true, result);
			return result.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = transform; (object)t != null; t = t.parent)
				received |= Messages.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = Messages.Send(this, methodName, parameter);
			foreach (Transform child in transform.children.ToArray())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		// ---- finding objects ----

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (name.IndexOf('/') < 0 ? go.name == name : PathMatches(go.transform, name.TrimStart('/')))
					return go;
			}
			return null;
		}

		static bool PathMatches(Transform t, string path)
		{
			int slash = path.LastIndexOf('/');
			if (slash < 0)
				return (object)t.parent == null && t.name == path;
			return t.name == path.Substring(slash + 1) && (object)t.parent != null && PathMatches(t.parent, path.Substring(0, slash));
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// An undefined tag finds nothing here (an empty array, and null from FindWithTag), unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineHost.objects)
				if (!go.destroyed && go.activeInHierarchy && go.tagName == tag)
					result.Add(go);
			return result.ToArray();
		}
	}
}
