using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps inactive copies of prefabs, looked up by the prefab's name. Objects handed out get a
/// "ResetObj" message, objects taken back an "OnPool" message before they are switched off.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	public static ObjectPool instance;

	[System.Serializable]
	public class ObjectPoolEntry
	{
		public GameObject prefab;
		/// <summary>
		/// Copies made up front.
		/// </summary>
		public int count;
	}

	public ObjectPoolEntry[] entries;

	private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	private Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// The level whose LevelUniqueEntries were added last; a new current level adds its own.
	/// </summary>
	private Level entriesLevel;

	void Awake ()
	{
		instance = this;
		AddEntries(entries);
	}

	void AddEntries (ObjectPoolEntry[] newEntries)
	{
		if (newEntries == null)
			return;

		for (int i = 0; i < newEntries.Length; i++)
		{
			GameObject prefab = newEntries[i].prefab;
			if (prefab == null || prefabs.ContainsKey(prefab.name))
				continue;

			prefabs.Add(prefab.name, prefab);
			pooled.Add(prefab.name, new List<GameObject>());
			for (int n = 0; n < newEntries[i].count; n++)
			{
				GameObject obj = NewObject(prefab);
				obj.SetActive(false);
				obj.transform.parent = transform;
				pooled[prefab.name].Add(obj);
			}
		}
	}

	GameObject NewObject (GameObject prefab)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		// Named after the prefab so PoolObject can find its list.
		obj.name = prefab.name;
		return obj;
	}

	/// <summary>
	/// Returns a pooled copy, or with onlyPooled false a new one when none is left; null when the
	/// type is unknown or onlyPooled finds none. The object comes back active and unparented.
	/// </summary>
	public GameObject GetObjectForType (string typeName, bool onlyPooled)
	{
		Level level = GameManager.gameManager.currentLevel;
		if (level != null && level != entriesLevel)
		{
			entriesLevel = level;
			AddEntries(level.LevelUniqueEntries);
		}

		if (!prefabs.ContainsKey(typeName))
		{
			Debug.LogWarning("ObjectPool has no prefab named " + typeName);
			return null;
		}

		List<GameObject> list = pooled[typeName];
		// Copies destroyed by their users are dropped.
		list.RemoveAll(o => o == null);

		GameObject obj;
		if (list.Count > 0)
		{
			obj = list[0];
			list.RemoveAt(0);
		}
		else if (!onlyPooled)
		{
			obj = NewObject(prefabs[typeName]);
		}
		else
		{
			return null;
		}

		obj.transform.parent = null;
		obj.SetActive(true);
		obj.SendMessage("ResetObj", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	/// <summary>
	/// Takes the object back after delay seconds. An object of no known type is only switched
	/// off.
	/// </summary>
	public void PoolObject (GameObject obj, float delay = 0)
	{
		if (delay > 0)
		{
			StartCoroutine(PoolObjectAfter(obj, delay));
			return;
		}

		if (!obj || !pooled.ContainsKey(obj.name))
		{
			if (obj)
				obj.SetActive(false);
			return;
		}

		// Pooling the same object twice would hand it out twice.
		if (pooled[obj.name].Contains(obj))
			return;

		obj.SendMessage("OnPool", SendMessageOptions.DontRequireReceiver);
		obj.SetActive(false);
		obj.transform.parent = transform;
		pooled[obj.name].Add(obj);
	}

	IEnumerator PoolObjectAfter (GameObject obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		PoolObject(obj);
	}
}
