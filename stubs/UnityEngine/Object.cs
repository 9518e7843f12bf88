// Stands in for UnityEngine.Object: the base of every engine object and asset (name, instance id,
// Instantiate, Destroy, FindObjectOfType, and Unity's null test that makes a destroyed object equal null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int instanceId = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>A copy made by MemberwiseClone gets an id of its own.</summary>
		internal void TakeNewId()
		{
			instanceId = ++lastId;
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		internal static bool Alive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null)
				return !Alive(b);
			if ((object)b == null)
				return !Alive(a);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return !Alive(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Serialization.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Serialization.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Serialization.Clone(original, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Serialization.Clone(original, position, rotation);
		}

		// ---- Destroy ----

		/// <summary>Destroys the object at the end of this frame, or after t seconds of scaled time.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			EngineHost.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component c)
				go = c.gameObject;
			if (go != null)
				go.dontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)EngineHost.FindFirst(typeof(T), false);
		}

		public static Object FindObjectOfType(Type type)
		{
			return EngineHost.FindFirst(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = EngineHost.FindAll(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)found[i];
			return result;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindAll(type, false).ToArray();
		}
	}
}
