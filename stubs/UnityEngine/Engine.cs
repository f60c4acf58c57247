// Stands in for the Unity engine's player loop. Engine is the stand-in's host API (not Unity's): the host
// registers scene builders, runs frames and resets the engine between tests.
//
// One frame (Step): WWW answers and additive async scene loads of the last frame are taken in; Start of new
// scripts; trigger events (Triggers); Update; coroutines waiting on null, WaitForSeconds, WWW, AsyncOperation and nested coroutines;
// LateUpdate; coroutines waiting on WaitForEndOfFrame; deferred Destroy; then Time advances by
// FrameTime * timeScale. Time is simulated; a WWW request sent in a frame is answered by the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// --- settings -------------------------------------------------------------------------

		// simulated seconds of one frame
		public static float FrameTime { get; set; } = 1f / 30f;

		static string s_ResourcesPath;
		static string s_DataPath;

		// the folder of text and bytes assets: env GAME_RESOURCES, else Resources/ at the repository's root
		public static string ResourcesPath
		{
			get
			{
				if (s_ResourcesPath != null) return s_ResourcesPath;
				string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
				return Path.Combine(RepositoryRoot(), "Resources");
			}
			set { s_ResourcesPath = value; }
		}

		// the folder of the PlayerPrefs file and Application.persistentDataPath: env GAME_DATA, else ./SaveData
		public static string DataPath
		{
			get
			{
				if (s_DataPath != null) return s_DataPath;
				string env = Environment.GetEnvironmentVariable("GAME_DATA");
				return Path.GetFullPath(string.IsNullOrEmpty(env) ? "SaveData" : env);
			}
			set { s_DataPath = value; }
		}

		static string RepositoryRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
						return d.FullName;
			}
			return Directory.GetCurrentDirectory();
		}

		// --- scenes ---------------------------------------------------------------------------

		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();

		// a builder that Application.LoadLevel*(name) runs
		public static void RegisterScene(string name, Action build)
		{
			if (name == null) throw new ArgumentNullException("name");
			s_Scenes[name] = build ?? throw new ArgumentNullException("build");
		}

		static Action SceneBuilder(string name)
		{
			Action build;
			if (name == null || !s_Scenes.TryGetValue(name, out build))
				throw new ArgumentException("Level '" + name + "' couldn't be loaded because it is not registered (Engine.RegisterScene).");
			return build;
		}

		internal static void LoadLevel(string name, bool additive)
		{
			Action build = SceneBuilder(name);
			if (!additive)
			{
				foreach (GameObject root in Roots) DestroyNow(root);
			}
			Application.s_LoadedLevelName = name;
			// as Unity loads a scene: every object of it is there before the first Awake
			s_Loading++;
			try
			{
				build();
			}
			finally
			{
				s_Loading--;
			}
			if (s_Loading == 0)
				foreach (GameObject root in Roots) RefreshTree(root);
		}

		static int s_Loading;

		internal static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			SceneBuilder(name);
			AsyncOperation op = new AsyncOperation();
			s_PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();

		// what the prefab at a Resources path holds beyond its blank placeholder (the editor's data,
		// which the host supplies): run on the placeholder each time one is made for that path
		public static void RegisterPrefab(string path, Action<GameObject> fill)
		{
			s_Prefabs[path] = fill;
		}

		// for a prefab whose name is not its script's (in a RegisterPrefab fill): adds the script to the
		// placeholder, its serialized fields filled as a placeholder's are
		public static Component AddPrefabComponent(GameObject prefab, Type type)
		{
			return Placeholders.AddFilled(prefab, type);
		}

		internal static GameObject FillPrefab(string path, GameObject prefab)
		{
			Action<GameObject> fill;
			if (s_Prefabs.TryGetValue(path, out fill)) fill(prefab);
			return prefab;
		}

		// --- live objects ---------------------------------------------------------------------

		static readonly List<GameObject> s_Live = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();   // awoken scripts

		internal static void AddLive(GameObject go)
		{
			go.m_Live = true;
			s_Live.Add(go);
		}

		internal static GameObject[] LiveObjects()
		{
			List<GameObject> list = new List<GameObject>(s_Live.Count);
			foreach (GameObject go in s_Live) if (!go.m_Destroyed) list.Add(go);
			return list.ToArray();
		}

		// the live root GameObjects
		public static GameObject[] Roots
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in s_Live)
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null) list.Add(go);
				return list.ToArray();
			}
		}

		// active live objects and their components of a type
		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// --- life cycle -----------------------------------------------------------------------

		// after a change of active state, parent or liveness: Awake, OnEnable, OnDisable as due
		internal static void RefreshTree(GameObject go)
		{
			if (go == null || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) RefreshBehaviour(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_Parent == go.m_Transform) RefreshTree(child.m_GameObject);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || (s_Loading > 0 && !mb.m_Awoken)) return;
			GameObject go = mb.m_GameObject;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken && !mb.m_Destroying)
			{
				mb.m_Awoken = true;
				s_Behaviours.Add(mb);
				Messages.Call(mb, "Awake");
				if (mb.m_Destroyed) return;
				active = go.activeInHierarchy;
			}
			bool run = active && mb.m_Enabled && mb.m_Awoken && !mb.m_Destroying;
			if (run && !mb.m_Running)
			{
				mb.m_Running = true;
				Messages.Call(mb, "OnEnable");
			}
			else if (!run && mb.m_Running)
			{
				mb.m_Running = false;
				Messages.Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy || mb.m_Destroying) mb.StopAllCoroutines();
		}

		// --- destruction ----------------------------------------------------------------------

		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();

		internal static void QueueDestroy(Object obj, float time)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroying) return;
			go.m_Destroying = true;
			RefreshTree(go);
			FinishDestroy(go);
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(go.m_Transform);
		}

		static void FinishDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
				{
					mb.m_Destroying = true;
					if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
					mb.StopAllCoroutines();
				}
				c.m_Destroyed = true;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				FinishDestroy(child.m_GameObject);
			go.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Destroying) return;
				mb.m_Destroying = true;
				RefreshBehaviour(mb);
				if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
		}

		static void RunDueDestroys()
		{
			for (int round = 0; round < 16; round++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_PendingDestroy.Count; i++)
				{
					if (s_PendingDestroy[i].Value <= Time.s_Time + Time.Epsilon)
					{
						due.Add(s_PendingDestroy[i].Key);
						s_PendingDestroy.RemoveAt(i--);
					}
				}
				if (due.Count == 0) return;
				foreach (Object obj in due) DestroyNow(obj);
			}
		}

		// --- coroutines -----------------------------------------------------------------------

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static bool s_AtEndOfFrame;

		internal static void StartCoroutine(Coroutine co)
		{
			s_Coroutines.Add(co);
			Resume(co);
		}

		// runs a coroutine to its next wait; a nested IEnumerator runs at once, and its caller goes on as soon
		// as it ends (a frame later when it ends without waiting)
		static void Resume(Coroutine co)
		{
			bool justPushed = false;
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					co.Stop();
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					if (justPushed) { SetWait(co, null); return; }
					continue;
				}
				justPushed = false;
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					justPushed = true;
					continue;
				}
				SetWait(co, y);
				return;
			}
		}

		// a coroutine that ran to its end: those waiting for it go on at once
		static void Finish(Coroutine co)
		{
			co.Stop();
			foreach (Coroutine other in s_Coroutines.ToArray())
				if (!other.m_Done && other.m_Wait == Coroutine.Wait.Coroutine && other.m_WaitFor == co && OwnerRunning(other))
					Resume(other);
		}

		static void SetWait(Coroutine co, object y)
		{
			co.m_YieldFrame = Time.s_FrameCount;
			co.m_YieldedAtEnd = s_AtEndOfFrame;
			co.m_WaitFor = null;
			co.m_Ready = null;
			co.m_Wait = Coroutine.Wait.NextFrame;
			if (y is WaitForSeconds)
			{
				co.m_Wait = Coroutine.Wait.Seconds;
				co.m_Until = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co.m_Wait = Coroutine.Wait.EndOfFrame;
			}
			else if (y is Coroutine)
			{
				Coroutine other = (Coroutine)y;
				if (!other.m_Done)
				{
					co.m_Wait = Coroutine.Wait.Coroutine;
					co.m_WaitFor = other;
				}
			}
			else if (y is WWW)
			{
				WWW www = (WWW)y;
				co.m_Wait = Coroutine.Wait.Until;
				co.m_Ready = () => www.isDone;
			}
			else if (y is AsyncOperation)
			{
				AsyncOperation op = (AsyncOperation)y;
				co.m_Wait = Coroutine.Wait.Until;
				co.m_Ready = () => op.isDone;
			}
		}

		static bool Ready(Coroutine co)
		{
			int frame = Time.s_FrameCount;
			switch (co.m_Wait)
			{
				case Coroutine.Wait.NextFrame: return co.m_YieldFrame < frame;
				case Coroutine.Wait.Seconds: return co.m_YieldFrame < frame && Time.s_Time + Time.Epsilon >= co.m_Until;
				case Coroutine.Wait.Coroutine: return co.m_WaitFor.m_Done;
				case Coroutine.Wait.Until: return co.m_YieldFrame < frame && co.m_Ready();
				default: return false;
			}
		}

		static bool OwnerRunning(Coroutine co)
		{
			MonoBehaviour mb = co.m_Owner;
			return !mb.m_Destroyed && !mb.m_Destroying && mb.m_GameObject.activeInHierarchy;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			s_AtEndOfFrame = endOfFrame;
			try
			{
				foreach (Coroutine co in s_Coroutines.ToArray())
				{
					if (co.m_Done) continue;
					if (!OwnerRunning(co)) { co.Stop(); continue; }
					bool ready;
					if (endOfFrame)
						ready = co.m_Wait == Coroutine.Wait.EndOfFrame && (co.m_YieldFrame < Time.s_FrameCount || !co.m_YieldedAtEnd);
					else
						ready = Ready(co);
					if (ready) Resume(co);
				}
			}
			finally
			{
				s_AtEndOfFrame = false;
			}
		}


		// --- WWW ------------------------------------------------------------------------------

		static readonly List<WWW> s_Requests = new List<WWW>();

		internal static void AddRequest(WWW www)
		{
			lock (s_Requests) s_Requests.Add(www);
		}

		// the answers of the requests sent so far are taken in (waiting for them)
		static void CollectRequests()
		{
			WWW[] requests;
			lock (s_Requests)
			{
				requests = s_Requests.ToArray();
				s_Requests.Clear();
			}
			foreach (WWW www in requests) www.Complete();
		}

		// --- the frame ------------------------------------------------------------------------

		// one frame
		public static void Step()
		{
			CollectRequests();

			if (s_PendingLoads.Count > 0)
			{
				var loads = s_PendingLoads.ToArray();
				s_PendingLoads.Clear();
				foreach (var load in loads)
				{
					LoadLevel(load.Key, true);
					load.Value.m_IsDone = true;
				}
			}

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Running || mb.m_Started) continue;
				mb.m_Started = true;
				IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
				if (routine != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}

			Triggers.Step();
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			RunDueDestroys();

			s_Coroutines.RemoveAll(co => co.m_Done);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Live.RemoveAll(go => go.m_Destroyed);

			Time.s_Time += FrameTime * Time.s_TimeScale;
			Time.s_RealTime += FrameTime;
			Time.s_FrameCount++;
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Running || !mb.m_Started) continue;
				Messages.Call(mb, message);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		// runs frames until done() holds (checked before each frame), at most maxFrames; true when done
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		// OnApplicationPause(paused) to every running script, as the phone's pause and resume would
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
				MethodInfo m = Messages.FindMethod(mb.GetType(), "OnApplicationPause", 1);
				if (m != null && m.GetParameters()[0].ParameterType == typeof(bool)) Messages.Invoke(mb, m, new object[] { paused });
			}
		}

		// set by Application.Quit (and Quit): the game asked to end
		public static bool QuitRequested { get; private set; }

		// OnApplicationQuit to every running script, as quitting the application would
		public static void Quit()
		{
			QuitRequested = true;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
				Messages.Call(mb, "OnApplicationQuit");
			}
		}

		// destroys every object and clears the engine's state, caches and time (scene registrations stay)
		public static void Reset()
		{
			foreach (GameObject root in Roots) DestroyNow(root);
			s_Live.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_PendingLoads.Clear();
			Triggers.Reset();
			lock (s_Requests) s_Requests.Clear();
			s_AtEndOfFrame = false;
			s_Loading = 0;
			Resources.ClearCache();
			PlayerPrefs.Unload();
			Time.Reset();
			Random.Reset();
			Input.Reset();
			Application.s_LoadedLevelName = "";
			QuitRequested = false;
		}
	}
}
