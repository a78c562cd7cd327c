// Part of a stand-in for the Unity engine (headless, only what the game uses): Object, Component, Behaviour,
// MonoBehaviour, GameObject and Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null and tests false.
	/// </summary>
	public class Object
	{
		[NonSerialized] string m_Name = "";
		/// <summary>Set once the object is really destroyed (end of frame, or DestroyImmediate).</summary>
		[NonSerialized] internal bool destroyed;
		/// <summary>Set when Destroy was called and the object waits for the end of the frame.</summary>
		[NonSerialized] internal bool destroyPending;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && destroyed;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Clones a GameObject hierarchy (or the GameObject of a component, returning the copy of that component), a
		/// Material or a Texture2D. The clone is named after the original with "(Clone)".
		/// </summary>
		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Engine.CloneGameObject(go, null);
			if (original is Component comp) return Engine.CloneGameObject(comp.gameObject, comp);
			Object copy;
			if (original is Material m) copy = new Material(m);
			else if (original is Texture2D t) copy = new Texture2D(t);
			else
			{
				copy = (Object)original.MemberwiseClone();
				copy.destroyPending = false;
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		/// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.destroyPending) return;
			obj.destroyPending = true;
			Engine.destroyQueue.Add(obj);
		}

		/// <summary>Destroys the object at once.</summary>
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
	}

	/// <summary>
	/// Something attached to a GameObject.
	/// </summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		/// <summary>Awake has run (or, for engine components, the component has been registered live).</summary>
		[NonSerialized] internal bool awoken;
		/// <summary>Start has run.</summary>
		[NonSerialized] internal bool started;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public override string name
		{
			get { return m_GameObject == null ? base.name : m_GameObject.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject == null ? null : m_GameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_GameObject == null ? new T[0] : m_GameObject.GetComponentsInChildren<T>();
		}
	}

	/// <summary>
	/// A component that can be enabled and disabled.
	/// </summary>
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (awoken && !destroyed && m_GameObject != null && !m_GameObject.template && m_GameObject.activeInHierarchy
					&& this is MonoBehaviour mb)
				{
					Engine.SendMessage(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	/// <summary>
	/// Base of the game's scripts. The engine calls Awake, Start, Update, FixedUpdate, LateUpdate, OnDestroy, OnEnable and
	/// OnDisable when the script declares them (any access level, base classes too).
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine up to its first yield at once, then once a frame (see Engine).</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	/// <summary>
	/// A running coroutine; `yield return` it to wait until it finishes.
	/// </summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal object waitingFor;
		internal int waitFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		/// <summary>Runs the routine to its next yield.</summary>
		internal void Advance()
		{
			try
			{
				if (routine.MoveNext())
				{
					waitingFor = routine.Current;
					waitFrame = Time.frameCount;
				}
				else
				{
					done = true;
				}
			}
			catch (Exception e)
			{
				done = true;
				Engine.ReportException(e);
			}
		}

		/// <summary>Whether what the routine waits for is over (waits for a pending WWW to finish).</summary>
		internal bool Ready()
		{
			if (Time.frameCount <= waitFrame) return false;
			if (waitingFor is WWW www)
			{
				www.WaitUntilDone();
				return true;
			}
			if (waitingFor is Coroutine c) return c.done;
			return true;
		}
	}

	/// <summary>
	/// A node of the scene: a Transform plus components.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		/// <summary>A prefab template (or a clone being built): not in Engine.Objects, never updated, no messages.</summary>
		[NonSerialized] internal bool template;
		[NonSerialized] readonly Transform m_Transform;

		public GameObject() : this("New Game Object", false) { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (!template)
			{
				Engine.objects.Add(this);
				Engine.RegisterComponent(m_Transform);
			}
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
				{
					if (!t.gameObject.m_ActiveSelf) return false;
				}
				return true;
			}
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component; Awake runs at once when the GameObject is active in the hierarchy.</summary>
		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!template)
			{
				Engine.RegisterComponent(c);
				if (activeInHierarchy) Engine.Activate(c);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed) return t;
			}
			return null;
		}

		/// <summary>Components of type T on this GameObject and its descendants that are active (this one included).</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> result = new List<T>();
			Collect(this, includeInactive, result);
			return result.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> result) where T : Component
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components)
			{
				if (c is T t && !c.destroyed) result.Add(t);
			}
			for (int i = 0; i < g.m_Transform.childCount; i++)
			{
				Collect(g.m_Transform.GetChild(i).gameObject, includeInactive, result);
			}
		}

		/// <summary>Activates or deactivates the object (Awake/OnEnable or OnDisable run on what changes).</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (!template && was != activeInHierarchy) Engine.HierarchyActiveChanged(this, !was);
		}
	}
}
