// Part of a stand-in for the Unity engine (headless, only what the game uses): the frame loop, message methods,
// coroutines, Instantiate and Destroy, plus Time, Screen, Input, Debug and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// The host/test API of the engine stand-in: what Unity's player loop did. A frame (Step):
	/// Time advances; Input takes what the host set; pending Starts; FixedUpdate (per 0.02 s of accumulated time);
	/// Update (in creation order, Start first if it has not run); coroutines; LateUpdate; end-of-frame destroys;
	/// Input's Down/Up flags and inputString cleared.
	/// Exceptions thrown by message methods and coroutines are printed and kept in Exceptions (Unity logs them and goes on).
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
		static float fixedAccumulator;

		/// <summary>Folder Resources.Load reads (default: the program's folder/Resources). Kept by Reset.</summary>
		public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Live GameObjects in creation order (prefab templates are not in it).</summary>
		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		/// <summary>Exceptions thrown by message methods and coroutines since the last Reset.</summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		/// <summary>
		/// Destroys every object (no messages), clears the caches (resources, PlayerPrefs) and the engine's statics
		/// (Time, Input, coroutines, QuitRequested). ResourcesRoot and Application.persistentDataPath are kept.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			cameras.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Exceptions.Clear();
			fixedAccumulator = 0f;
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			Application.QuitRequested = false;
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.deltaTime = dt;
			Time.time += dt;
			Input.BeginFrame();

			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.started && Runnable(b)) RunStart(b);
			}

			fixedAccumulator += dt;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.started && Runnable(b)) SendMessage(b, "FixedUpdate");
				}
				Time.deltaTime = dt;
			}

			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!Runnable(b)) continue;
				if (!b.started)
				{
					RunStart(b);
					if (!Runnable(b)) continue;
				}
				SendMessage(b, "Update");
			}

			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (co.Ready()) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);

			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && Runnable(b)) SendMessage(b, "LateUpdate");
			}

			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}

			Input.EndFrame();
		}

		static bool Runnable(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void RunStart(MonoBehaviour b)
		{
			b.started = true;
			SendMessage(b, "Start");
		}

		/// <summary>Prints an exception thrown by game code and keeps it in Exceptions.</summary>
		internal static void ReportException(Exception e)
		{
			if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
			Exceptions.Add(e);
			Console.WriteLine("[Exception] " + e);
		}

		/// <summary>Calls the parameterless method of that name (any access level, base classes too), if declared.</summary>
		internal static void SendMessage(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMessage(b.GetType(), message);
			if (m == null) return;
			try
			{
				object result = m.Invoke(b, null);
				if (result is IEnumerator routine && message == "Start") b.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				ReportException(e);
			}
		}

		static MethodInfo FindMessage(Type type, string message)
		{
			if (messageCache.TryGetValue((type, message), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
					| BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					found = m;
					break;
				}
			}
			messageCache[(type, message)] = found;
			return found;
		}

		/// <summary>Registers a component of a live GameObject (creation order).</summary>
		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Camera cam) cameras.Add(cam);
		}

		/// <summary>The component's GameObject became active (or it was added to an active one): Awake, then OnEnable.</summary>
		internal static void Activate(Component c)
		{
			if (c.destroyed) return;
			if (!(c is MonoBehaviour mb))
			{
				c.awoken = true;
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				SendMessage(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) SendMessage(mb, "OnEnable");
		}

		/// <summary>The GameObject's activeInHierarchy changed; walks it and its active children.</summary>
		internal static void HierarchyActiveChanged(GameObject g, bool nowActive)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (nowActive)
				{
					Activate(c);
				}
				else if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
				{
					if (mb.enabled) SendMessage(mb, "OnDisable");
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in g.transform.children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf) HierarchyActiveChanged(child.gameObject, nowActive);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			co.Advance();
			if (!co.done) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, owner)) co.done = true;
			}
		}

		/// <summary>Destroys at once: a GameObject with its children (OnDisable, OnDestroy), a component, or an asset.</summary>
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				DestroyGameObject(g);
			}
			else if (o is Transform)
			{
				o.destroyPending = false;
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (o is Component c)
			{
				GameObject owner = c.gameObject;
				if (c is MonoBehaviour mb && mb.awoken && !owner.template)
				{
					if (mb.enabled && owner.activeInHierarchy) SendMessage(mb, "OnDisable");
					SendMessage(mb, "OnDestroy");
					StopCoroutines(mb);
				}
				c.destroyed = true;
				owner.components.Remove(c);
				Unregister(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectTree(root, all);
			if (!root.template)
			{
				bool[] active = new bool[all.Count];
				for (int i = 0; i < all.Count; i++) active[i] = all[i].activeInHierarchy;
				for (int i = 0; i < all.Count; i++)
				{
					foreach (Component c in all[i].components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && mb.enabled && active[i] && !mb.destroyed) SendMessage(mb, "OnDisable");
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) SendMessage(mb, "OnDestroy");
					}
				}
			}
			foreach (GameObject g in all)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
					Unregister(c);
				}
				objects.Remove(g);
			}
			Transform parent = root.transform.parent;
			if (parent != null) parent.children.Remove(root.transform);
		}

		static void CollectTree(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform child in g.transform.children.ToArray()) CollectTree(child.gameObject, all);
		}

		static void Unregister(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				StopCoroutines(mb);
			}
			else if (c is Camera cam)
			{
				cameras.Remove(cam);
			}
		}

		/// <summary>
		/// Instantiate for GameObjects: deep copy, components made with `new` then fields copied (remapping references into
		/// the copied hierarchy), then registered and awoken. Returns the clone root, or the copy of wanted.
		/// </summary>
		internal static Object CloneGameObject(GameObject original, Component wanted)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(original, null, map);
			root.name = original.name + "(Clone)";
			root.transform.m_LocalPosition = original.transform.position;
			root.transform.m_LocalRotation = original.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			}
			List<GameObject> all = new List<GameObject>();
			CollectTree(root, all);
			foreach (GameObject g in all)
			{
				g.template = false;
				objects.Add(g);
				foreach (Component c in g.components) RegisterComponent(c);
			}
			if (root.activeInHierarchy)
			{
				foreach (GameObject g in all)
				{
					if (!g.activeInHierarchy) continue;
					foreach (Component c in g.components.ToArray()) Activate(c);
				}
			}
			return wanted == null ? root : map[wanted];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(src.name, true);
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.m_ActiveSelf = src.m_ActiveSelf;
			copy.transform.m_LocalPosition = src.transform.m_LocalPosition;
			copy.transform.m_LocalRotation = src.transform.m_LocalRotation;
			copy.transform.m_LocalScale = src.transform.m_LocalScale;
			copy.transform.SetParentKeepLocal(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children)
			{
				if (!child.destroyed) CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		/// <summary>
		/// Copies the fields declared below Component that are value types, strings, enums, arrays of those, or
		/// UnityEngine.Object references (and arrays of them), remapped into the copy. [NonSerialized] fields are skipped.
		/// </summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
					| BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					Type ft = f.FieldType;
					object value = f.GetValue(src);
					if (ft.IsValueType || ft == typeof(string))
					{
						f.SetValue(dst, value);
					}
					else if (typeof(Object).IsAssignableFrom(ft))
					{
						f.SetValue(dst, Remap((Object)value, map));
					}
					else if (ft.IsArray && value != null)
					{
						Type et = ft.GetElementType();
						Array source = (Array)value;
						if (et.IsValueType || et == typeof(string))
						{
							f.SetValue(dst, source.Clone());
						}
						else if (typeof(Object).IsAssignableFrom(et))
						{
							Array copy = Array.CreateInstance(et, source.Length);
							for (int i = 0; i < source.Length; i++) copy.SetValue(Remap((Object)source.GetValue(i), map), i);
							f.SetValue(dst, copy);
						}
					}
				}
			}
		}

		static Object Remap(Object value, Dictionary<Object, Object> map)
		{
			if (ReferenceEquals(value, null)) return null;
			return map.TryGetValue(value, out Object copy) ? copy : value;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	/// <summary>
	/// Mouse (button 0 only), keys and typed text, fed by the host. What the host sets takes effect on the next Step;
	/// Down/Up are derived by comparing with the previous frame.
	/// </summary>
	public static class Input
	{
		static Vector3 pendingMouse, mouse;
		static bool pendingHeld, held, previousHeld;
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
		static readonly StringBuilder pendingString = new StringBuilder();
		static string typed = "";

		/// <summary>Mouse position in pixels (0,0 bottom left) and whether button 0 is held.</summary>
		public static void SetMouse(Vector3 pixelPos, bool held)
		{
			pendingMouse = pixelPos;
			pendingHeld = held;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			if (held) pendingKeys.Add(key);
			else pendingKeys.Remove(key);
		}

		/// <summary>Text typed before the next frame ("\b" backspace, "\n" return), as Input.inputString shows it.</summary>
		public static void AddInputString(string text)
		{
			pendingString.Append(text);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get { return typed; } }

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !previousHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && previousHeld; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }

		internal static void BeginFrame()
		{
			mouse = pendingMouse;
			held = pendingHeld;
			keys.Clear();
			keys.UnionWith(pendingKeys);
			typed = pendingString.ToString();
			pendingString.Clear();
		}

		internal static void EndFrame()
		{
			previousHeld = held;
			previousKeys.Clear();
			previousKeys.UnionWith(keys);
			typed = "";
		}

		internal static void Reset()
		{
			pendingMouse = mouse = Vector3.zero;
			pendingHeld = held = previousHeld = false;
			pendingKeys.Clear();
			keys.Clear();
			previousKeys.Clear();
			pendingString.Clear();
			typed = "";
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
	}

	public static class Application
	{
		static string m_PersistentDataPath;

		/// <summary>Where the game keeps its files (created on first use). Default: the program's folder/PersistentData.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (m_PersistentDataPath == null) m_PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(m_PersistentDataPath);
				return m_PersistentDataPath;
			}
			set { m_PersistentDataPath = value; }
		}

		/// <summary>Set by Quit; the host ends its loop when it sees it.</summary>
		public static bool QuitRequested { get; set; }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			Console.WriteLine("Quit");
			QuitRequested = true;
		}
	}
}
