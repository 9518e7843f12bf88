// Part of the UnityEngine stand-in: the host's side of the engine (scene table, frame loop, reset,
// console output) and the engine's own bookkeeping: the live objects and scripts, the lifecycle
// messages, destruction at the end of the frame, and scene loading.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int deferDepth;
		static int buildDepth;
		static double fixedAccumulator;

		// ---- the host's side ----

		/// <summary>Set by Application.Quit after OnApplicationQuit ran; the host then stops its loop.</summary>
		public static bool quitRequested;

		/// <summary>Where the console lines go (the "screen"): Debug.Log, Show, shown text.</summary>
		public static TextWriter output = Console.Out;

		/// <summary>Raised at the start of every frame, before any script runs.</summary>
		public static event Action frameStarted;

		/// <summary>Raised after each round of FixedUpdate with the fixed delta time (for the physics).</summary>
		public static event Action<float> physicsStep;

		/// <summary>Raised by Reset, for stand-ins that keep state of their own.</summary>
		internal static event Action resetting;

		/// <summary>The folder behind Application.persistentDataPath; the screen starts as kept there.</summary>
		public static string dataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				Application.persistentDataPath = value;
				PlayerPrefs.Unload();
				Screen.LoadSaved();
			}
		}

		/// <summary>Writes one line of "screen" to output.</summary>
		public static void Show(string line)
		{
			output.WriteLine(line);
		}

		public static void RegisterScene(int buildIndex, Action build)
		{
			scenes[buildIndex] = build;
		}

		/// <summary>Loads a scene now (not additively): destroys every object not kept by DontDestroyOnLoad, then builds it.</summary>
		public static void LoadScene(int buildIndex)
		{
			LoadNow(buildIndex, false);
		}

		/// <summary>For a scene builder: these reference fields of the script stay empty (the scene's
		/// "None", such as a field the game fills at run time) instead of getting placeholders.</summary>
		public static void LeaveEmpty(MonoBehaviour script, params string[] fields)
		{
			foreach (string field in fields)
				if (Array.Find(Serialization.SerializedFields(script.GetType()), f => f.Name == field) == null)
					throw new ArgumentException(script.GetType().Name + " has no serialized field " + field);
			if (script.leftEmpty == null)
				script.leftEmpty = new HashSet<string>();
			script.leftEmpty.UnionWith(fields);
		}

		/// <summary>Marks an object and its children as a stand-in for missing scene content.</summary>
		public static void MarkStandIn(GameObject go)
		{
			go.standIn = true;
			foreach (Transform child in go.transform.children)
				MarkStandIn(child.gameObject);
		}

		public static bool IsStandIn(GameObject go)
		{
			return go.standIn;
		}

		/// <summary>Runs frames for that many seconds of unscaled time, stopping early when the game quits.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.FrameLength);
			for (int i = 0; i < frames && !quitRequested; i++)
				Step();
		}

		/// <summary>One frame of 1/60 s: Start, FixedUpdate rounds, Update, coroutines, LateUpdate, OnGUI, end of frame.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = Time.FrameLength;
			Time.unscaledNow += Time.FrameLength;
			Time.frameDelta = Time.FrameLength * Time.timeScale;
			Time.now += Time.frameDelta;
			Screen.ApplyPending();
			frameStarted?.Invoke();

			MonoBehaviour[] starting = startQueue.ToArray();
			startQueue.Clear();
			foreach (MonoBehaviour mb in starting)
				if (!mb.destroyed && !mb.started && mb.onEnableCalled)
				{
					mb.started = true;
					Messages.Call(mb, "Start");
				}

			fixedAccumulator += Time.frameDelta;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				CallAll("FixedUpdate");
				physicsStep?.Invoke(Time.fixedDeltaTime);
				Coroutines.Resume(Coroutines.FixedPhase);
				Time.inFixedStep = false;
			}

			CallAll("Update");
			Invokes.Run();
			Coroutines.Resume(Coroutines.UpdatePhase);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			GUI.EndPass();

			for (int i = 0; i < delayedDestroys.Count; i++)
				if (delayedDestroys[i].Value <= Time.now)
				{
					destroyQueue.Add(delayedDestroys[i].Key);
					delayedDestroys.RemoveAt(i--);
				}
			ProcessDestroyQueue();
			Coroutines.Resume(Coroutines.EndOfFramePhase);
			ProcessDestroyQueue();
			ProcessLoads();
			Input.EndFrame();
		}

		/// <summary>A fresh engine: every object dropped (no messages), scene table cleared, time 0, no quit.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			scenes.Clear();
			startQueue.Clear();
			pendingAwake.Clear();
			destroyQueue.Clear();
			delayedDestroys.Clear();
			loads.Clear();
			Coroutines.running.Clear();
			Invokes.Clear();
			deferDepth = buildDepth = 0;
			fixedAccumulator = 0;
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			GUI.EndPass();
			PlayerPrefs.Unload();
			Application.loadedLevel = 0;
			resetting?.Invoke();
		}

		// ---- registry and finding ----

		internal static bool Building
		{
			get { return buildDepth > 0; }
		}

		internal static void Register(GameObject go)
		{
			go.activeInHierarchyBefore = true;
			if (buildDepth > 0)
				go.standIn = true;
			objects.Add(go);
		}

		internal static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly = false)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !includeInactive && !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				if (firstOnly && found.Count > 0)
					break;
			}
			return found;
		}

		internal static Object FindFirst(Type type, bool includeInactive)
		{
			List<Object> found = FindAll(type, includeInactive, true);
			return found.Count > 0 ? found[0] : null;
		}

		// ---- lifecycle ----

		/// <summary>Awake/OnEnable/Start wait while a scene is built or an object is copied.</summary>
		internal static void DeferAwake()
		{
			deferDepth++;
		}

		internal static void EndDeferAwake()
		{
			if (--deferDepth > 0)
				return;
			while (pendingAwake.Count > 0)
			{
				MonoBehaviour[] waiting = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (MonoBehaviour mb in waiting)
				{
					mb.awakePending = false;
					Refresh(mb);
				}
			}
		}

		/// <summary>Brings a script's lifecycle in line with its state: Awake once its object is active,
		/// then OnEnable/OnDisable as it becomes active and enabled or stops being so.</summary>
		internal static void Refresh(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.destroyed)
				return;
			if (!mb.owner.activeInHierarchy)
				Coroutines.Stop(mb, x => true);
			else if (!mb.awoken)
			{
				if (deferDepth > 0)
				{
					if (!mb.awakePending)
					{
						mb.awakePending = true;
						pendingAwake.Add(mb);
					}
					return;
				}
				mb.awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.destroyed)
					return;
			}
			bool wanted = mb.awoken && mb.enabled && mb.owner.activeInHierarchy;
			if (wanted && !mb.onEnableCalled)
			{
				mb.onEnableCalled = true;
				if (!mb.started)
					startQueue.Add(mb);
				Messages.Call(mb, "OnEnable");
			}
			else if (!wanted && mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		/// <summary>After an object's active state or parent changed: every script below it, and the
		/// engine components of objects that became active.</summary>
		internal static void RefreshTree(GameObject go)
		{
			bool active = go.activeInHierarchy;
			bool becameActive = active && !go.activeInHierarchyBefore;
			go.activeInHierarchyBefore = active;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour)
					Refresh(c);
				else if (becameActive && !c.destroyed)
					c.OnHostActivated();
			}
			foreach (Transform child in go.transform.children.ToArray())
				RefreshTree(child.gameObject);
		}

		/// <summary>Sends the message to the scripts enabled when the pass begins that are still
		/// enabled at their turn; a script enabled during the pass gets it from the next frame.</summary>
		static void CallAll(string message)
		{
			List<MonoBehaviour> enabled = behaviours.FindAll(mb => !mb.destroyed && mb.started && mb.onEnableCalled);
			foreach (MonoBehaviour mb in enabled)
				if (!mb.destroyed && mb.onEnableCalled)
					Messages.Call(mb, message);
		}

		internal static void Quit()
		{
			if (quitRequested)
				return;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed)
					Messages.Call(mb, "OnApplicationQuit");
			quitRequested = true;
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (!Object.Alive(obj))
				return;
			if (delay > 0f)
				delayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
			else
				destroyQueue.Add(obj);
		}

		static void ProcessDestroyQueue()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queued = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object obj in queued)
					DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
				return;
			if (obj is GameObject go)
				DestroyTree(go);
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
					Retire(mb);
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else
				obj.destroyed = true;
			objects.RemoveAll(x => x.destroyed);
			behaviours.RemoveAll(x => x.destroyed);
		}

		static void DestroyTree(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && mb.onEnableCalled && !mb.destroyed)
					{
						mb.onEnableCalled = false;
						Messages.Call(mb, "OnDisable");
					}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.destroyed)
						Retire(mb);
					c.destroyed = true;
				}
				g.destroyed = true;
			}
			Transform parent = go.transform.parent;
			if ((object)parent != null)
				parent.children.Remove(go.transform);
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, tree);
		}

		/// <summary>OnDisable and OnDestroy of a script being destroyed; its coroutines and invokes end.</summary>
		static void Retire(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
			if (mb.awoken)
				Messages.Call(mb, "OnDestroy");
			Coroutines.Stop(mb, x => true);
			Invokes.Cancel(mb, null);
			mb.destroyed = true;
		}

		static bool KeptOnLoad(GameObject go)
		{
			GameObject root = go.transform.root.gameObject;
			if (root.dontDestroyOnLoad)
				return true;
			return Object.Alive(root.placeholderOwner) && KeptOnLoad(root.placeholderOwner);
		}

		// ---- scenes ----

		internal static AsyncOperation QueueLoad(int buildIndex, bool additive, AsyncOperation op)
		{
			if (!scenes.ContainsKey(buildIndex))
			{
				Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
				op.isDone = true;
				op.progress = 1f;
				return op;
			}
			op.buildIndex = buildIndex;
			op.additive = additive;
			loads.Add(op);
			return op;
		}

		/// <summary>End of frame: loads advance by a third toward 0.9, then build once allowed to activate.</summary>
		static void ProcessLoads()
		{
			foreach (AsyncOperation op in loads.ToArray())
			{
				if (op.progress < 0.9f && !op.immediate)
				{
					op.progress = Math.Min(0.9f, op.progress + 0.3f);
					if (op.progress < 0.9f)
						continue;
				}
				if (!op.allowSceneActivation && !op.immediate)
					continue;
				loads.Remove(op);
				LoadNow(op.buildIndex, op.additive);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void LoadNow(int buildIndex, bool additive)
		{
			Action build;
			if (!scenes.TryGetValue(buildIndex, out build))
			{
				Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && (object)go.transform.parent == null && !KeptOnLoad(go))
						DestroyNow(go);
				Application.loadedLevel = buildIndex;
				Time.levelLoadTime = Time.now;
			}
			DeferAwake();
			buildDepth++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			buildDepth--;
			Placeholders.CompleteAll();
			EndDeferAwake();
		}
	}
}
