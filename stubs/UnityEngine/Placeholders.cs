// Part of the UnityEngine stand-in: the blanks that stand for missing scene and prefab content.
// A script placed on a stand-in object gets its serialized fields completed as Unity's deserialiser
// would leave them, with blank objects and assets where a reference is missing; a stand-in object
// answers a lookup of a missing engine component with a blank one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		/// <summary>Which stand-in type an engine base type (abstract in Unity) is made as.</summary>
		static readonly Dictionary<string, string> preferred = new Dictionary<string, string>
		{
			{ "Renderer", "MeshRenderer" },
			{ "Collider", "BoxCollider" },
			{ "Texture", "Texture2D" },
			{ "Joint", "HingeJoint" },
		};

		static readonly Dictionary<Type, Type> concreteCache = new Dictionary<Type, Type>();

		/// <summary>The stand-in type a blank of type t is made as; null for interfaces, the script
		/// bases, and abstract types with no concrete stand-in.</summary>
		internal static Type Concrete(Type t)
		{
			if (concreteCache.TryGetValue(t, out Type found))
				return found;
			if (t.IsInterface || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object))
				found = null;
			else if (t.Assembly == Serialization.stubs && preferred.TryGetValue(t.Name, out string name))
				found = Serialization.stubs.GetType("UnityEngine." + name);
			else if (!t.IsAbstract)
				found = t;
			else
				foreach (Type s in Serialization.stubs.GetTypes())
					if (!s.IsAbstract && t.IsAssignableFrom(s) && (found == null || string.CompareOrdinal(s.FullName, found.FullName) < 0))
						found = s;
			concreteCache[t] = found;
			return found;
		}

		/// <summary>On a stand-in object, a blank engine or library component for a lookup that found none.</summary>
		internal static Component MakeOnDemand(GameObject go, Type type)
		{
			if (!go.standIn || go.destroyed || type.Assembly != Serialization.stubs || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
				return null;
			Type concrete = Concrete(type);
			return concrete == null ? null : go.AddComponent(concrete);
		}

		/// <summary>Completes the scripts on stand-in objects that are not completed yet (after a scene build).</summary>
		internal static void CompleteAll()
		{
			bool found = true;
			while (found)
			{
				found = false;
				foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray())
					if (!mb.destroyed && !mb.fieldsCompleted && mb.gameObject.standIn)
					{
						Complete(mb);
						found = true;
					}
			}
		}

		internal static void Complete(MonoBehaviour mb)
		{
			if (mb.fieldsCompleted)
				return;
			mb.fieldsCompleted = true;
			CompleteFields(mb, mb.gameObject, 0, true);
		}

		/// <summary>References are filled only where the scene table gave nothing: in the entries of a
		/// list it filled, a null reference is the scene's "None" and stays.</summary>
		static void CompleteFields(object target, GameObject owner, int depth, bool fillReferences)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
			{
				Type type = f.FieldType;
				object value = f.GetValue(target);
				if (type == typeof(string))
				{
					if (value == null)
						f.SetValue(target, "");
				}
				else if (type.IsArray && type.GetArrayRank() == 1)
				{
					if (value == null)
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else
						CompleteElements((IList)value, type.GetElementType(), owner, depth);
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					if (value == null)
						f.SetValue(target, Activator.CreateInstance(type));
					else
						CompleteElements((IList)value, type.GetGenericArguments()[0], owner, depth);
				}
				else if (typeof(Object).IsAssignableFrom(type))
				{
					if (value == null && fillReferences && !(target is MonoBehaviour mb && mb.leftEmpty != null && mb.leftEmpty.Contains(f.Name)))
						f.SetValue(target, MakeReference(type, f.Name, owner));
				}
				else if (Serialization.IsSerializableClass(type) && depth < 7)
				{
					if (value == null)
					{
						value = Serialization.New(type);
						f.SetValue(target, value);
					}
					CompleteFields(value, owner, depth + 1, fillReferences);
				}
			}
		}

		/// <summary>The [Serializable] entries of a list the scene table filled are completed too, but for
		/// their references.</summary>
		static void CompleteElements(IList list, Type elementType, GameObject owner, int depth)
		{
			if (!Serialization.IsSerializableClass(elementType) || depth >= 7)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] == null)
					list[i] = Serialization.New(elementType);
				CompleteFields(list[i], owner, depth + 1, false);
			}
		}

		static int nesting;

		/// <summary>What a missing reference of that type is filled with; nesting stops a script whose
		/// fields name its own kind from making blanks without end.</summary>
		static Object MakeReference(Type type, string fieldName, GameObject owner)
		{
			if (nesting > 8)
				return null;
			nesting++;
			try
			{
				return Make(type, fieldName, owner);
			}
			finally
			{
				nesting--;
			}
		}

		static Object Make(Type type, string fieldName, GameObject owner)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
				return NewObject(fieldName, owner);
			if (type == typeof(Transform))
				return NewObject(fieldName, owner).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.Assembly != Serialization.stubs)
				{
					Object live = EngineHost.FindFirst(type, true);
					if (live != null)
						return live;
					return type.IsAbstract ? null : NewObject(fieldName, owner).AddComponent(type);
				}
				Type component = Concrete(type);
				return component == null ? null : NewObject(fieldName, owner).AddComponent(component);
			}
			Type asset = Concrete(type);
			if (asset == null || typeof(GameObject).IsAssignableFrom(asset))
				return null;
			Object blank;
			try
			{
				blank = (Object)Activator.CreateInstance(asset, true);
			}
			catch (MissingMethodException)
			{
				return null;
			}
			blank.name = fieldName;
			return blank;
		}

		static GameObject NewObject(string name, GameObject owner)
		{
			GameObject go = new GameObject(name);
			go.standIn = true;
			go.placeholderOwner = owner;
			return go;
		}
	}
}
