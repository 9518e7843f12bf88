// Part of the UnityEngine stand-in: finds a script's messages (Awake, Update, SendMessage targets, ...)
// by name on its class and bases, private ones too, caches them per type, and calls them as Unity does:
// an exception is logged and the caller goes on, an IEnumerator result runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The methods of that name taking at most one parameter, most derived first.</summary>
		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
						list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value)
		{
			MethodInfo fallback = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
					return m;
				// As Mono's reflection does, a number is passed to a parameter of another number type.
				if (fallback == null && (ps.Length == 0 || value == null || Numeric(ps[0].ParameterType) && Numeric(value.GetType())))
					fallback = m;
			}
			return fallback;
		}

		static bool Numeric(Type t)
		{
			return t.IsPrimitive && t != typeof(bool) && t != typeof(char);
		}

		internal static bool Has(MonoBehaviour target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value != null && !pt.IsInstanceOfType(value) && Numeric(pt))
					value = Convert.ChangeType(value, pt);
				args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				return null;
			}
		}

		/// <summary>Calls the message if the script has it; an IEnumerator it returns runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour target, string name, object value = null)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), value);
			if (m == null)
				return false;
			if (Invoke(target, m, value) is IEnumerator routine)
				Coroutines.Start(target, routine, null);
			return true;
		}

		/// <summary>Calls the named method for StartCoroutine(string) and returns its IEnumerator.</summary>
		internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return Invoke(target, m, value) as IEnumerator;
		}

		/// <summary>SendMessage to every script on an active object; true when one had the method.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Call(mb, name, value);
			return received;
		}
	}
}
