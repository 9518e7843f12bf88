// Part of the UnityEngine stand-in: which fields Unity's serializer keeps (public or [SerializeField],
// not static, const, readonly or [NonSerialized]), and Instantiate's copy of objects made from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		internal static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The serialized fields of a script or [Serializable] class, its bases' included.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral)
						list.Add(f);
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		/// <summary>A plain [Serializable] class of the game or the stand-ins (not a system type).</summary>
		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>Whether Unity's serializer would keep a field of this type.</summary>
		static bool IsSerializable(Type t)
		{
			// Any value type counts here, so a struct without [Serializable] is copied along with
			// its script, unlike Unity, whose serializer keeps only primitives, enums, its own
			// structs and [Serializable] structs.
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			return IsList(t) && IsSerializable(t.GetGenericArguments()[0]);
		}

		/// <summary>A new instance by its parameterless constructor (public or not), else an uninitialised one.</summary>
		internal static object New(Type t)
		{
			if (t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component component)
				source = component.gameObject;
			if ((object)source == null)
			{
				// A loose asset is copied shallowly by MemberwiseClone, so its lists, arrays and
				// class objects are shared with the original, unlike Unity's Instantiate, which
				// makes the copy through its serializer.
				Object asset = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				asset.TakeNewId();
				asset.name = original.name + "(Clone)";
				return asset;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			EngineHost.DeferAwake();
			try
			{
				GameObject copy = CopyTree(source, null, map, sources);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = position ?? source.transform.position;
				copy.transform.localRotation = rotation ?? source.transform.rotation;
				foreach (Component c in sources)
					CopyFields(c, (Component)map[c], map);
				EngineHost.RefreshTree(copy);
			}
			finally
			{
				EngineHost.EndDeferAwake();
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(source.name);
			go.activeFlag = source.activeSelf;
			go.activeInHierarchyBefore = false;
			go.tag = source.tag;
			go.layer = source.layer;
			go.standIn = source.standIn;
			map[source] = go;
			map[source.transform] = go.transform;
			if ((object)parent != null)
				go.transform.AttachTo(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
					map[c] = copy;
					sources.Add(c);
				}
			foreach (Transform child in source.transform.children)
				if (!child.destroyed)
					CopyTree(child.gameObject, go.transform, map, sources);
			return go;
		}

		/// <summary>A script of the game gets its serialized fields; a stand-in component (engine or
		/// library) every field of its own, as the engine would keep its state.</summary>
		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Behaviour b)
				((Behaviour)copy).enabledFlag = b.enabledFlag;
			if (source is MonoBehaviour mb)
				((MonoBehaviour)copy).fieldsCompleted = mb.fieldsCompleted;
			if (source.GetType().Assembly != stubs)
			{
				foreach (FieldInfo f in SerializedFields(source.GetType()))
					if (IsSerializable(f.FieldType))
						f.SetValue(copy, Copy(f.GetValue(source), map, true, 0));
				return;
			}
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsLiteral)
						f.SetValue(copy, Copy(f.GetValue(source), map, false, 0));
		}

		/// <summary>References into the copied hierarchy point into the copy; lists, arrays and
		/// [Serializable] objects are copied deep; other references are kept.</summary>
		static object Copy(object value, Dictionary<Object, Object> map, bool serializedOnly, int depth)
		{
			// A null field stays null in the copy, unlike Unity, whose serializer gives a
			// serialized list, array or [Serializable] class field an empty or new value.
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (value is Array array)
			{
				Array result = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					result.SetValue(Copy(array.GetValue(i), map, serializedOnly, depth), i);
				return result;
			}
			if (IsList(t))
			{
				IList result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					result.Add(Copy(item, map, serializedOnly, depth));
				return result;
			}
			if (!serializedOnly && value is IDictionary dictionary)
			{
				IDictionary result = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry entry in dictionary)
					result[entry.Key] = Copy(entry.Value, map, false, depth);
				return result;
			}
			// Plain classes nested deeper than seven levels are not copied; the reference is
			// shared instead, unlike Unity, which goes ten levels deep.
			if (IsSerializableClass(t) && depth < 7)
			{
				object result = New(t);
				foreach (FieldInfo f in SerializedFields(t))
					if (IsSerializable(f.FieldType))
						f.SetValue(result, Copy(f.GetValue(value), map, serializedOnly, depth + 1));
				return result;
			}
			return value;
		}
	}
}
