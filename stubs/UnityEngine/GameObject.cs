// Stand-in for the Unity engine (UnityEngine.GameObject): components, activity and lookup by name.
// An object made by the scene builder as a placeholder makes the component that code asks of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool _activeSelf = true;
		internal bool keep;
		/// <summary>Asset objects (prefabs) are outside the scene: no lifecycle, not found.</summary>
		internal bool asset;
		/// <summary>Where a placeholder asset goes when the code uses it as a scene object.</summary>
		internal Transform home;
		/// <summary>
		/// Placeholder objects build a missing component (of the game or its libraries, not the
		/// engine's own) or child when asked for it.
		/// </summary>
		internal bool placeholder;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			asset = asAsset;
			Component.constructing = this;
			transform = new Transform();
			components.Add(transform);
			if (!asset)
			{
				EngineLoop.Register(this);
			}
		}

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public string tag = "Untagged";

		public int layer;

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || destroyed || InAsset) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		internal bool InAsset
		{
			get
			{
				for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
				{
					if (t.gameObject.asset) return true;
				}
				return false;
			}
		}

		public void SetActive(bool value)
		{
			if (asset) SceneBuilder.Promote(this);
			if (_activeSelf == value) return;
			_activeSelf = value;
			EngineLoop.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = AddRaw(componentType);
			SceneBuilder.InitLists(c);
			EngineLoop.Sync(this);
			return c;
		}

		/// <summary>Adds the component without running its lifecycle (Awake runs at the next Sync).</summary>
		internal Component AddRaw(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
				{
					if (t != null && !t.IsAbstract && components.All(x => !t.IsInstanceOfType(x)))
					{
						AddRaw(t);
					}
				}
			}
			Component.constructing = this;
			var c = (Component)Activator.CreateInstance(componentType, true);
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			if (placeholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Namespace != "UnityEngine")
			{
				Component c = SceneBuilder.Build(this, type);
				EngineLoop.Sync(this);
				return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T found = FindInChildren<T>(this);
			return found ?? (placeholder ? GetComponent<T>() : null);
		}

		private static T FindInChildren<T>(GameObject go) where T : class
		{
			if (!go.activeInHierarchy && !go.InAsset) return null;
			foreach (Component c in go.components)
			{
				if (c is T t && !c.destroyed) return t;
			}
			foreach (Transform child in go.transform)
			{
				T found = FindInChildren<T>(child.gameObject);
				if (found != null) return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : class
		{
			if (!includeInactive && !go.activeInHierarchy && !go.InAsset) return;
			list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
			foreach (Transform child in go.transform)
			{
				Collect(child.gameObject, includeInactive, list);
			}
		}

		/// <summary>
		/// Finds a live active object by name, or by a path of names from a root ("a/b").
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
				{
					Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>Calls the method of that name on every component of this object.</summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				MethodInfo m = EngineLoop.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
				EngineLoop.Call(mb, m, args);
			}
		}

		internal override bool Alive { get { return !destroyed; } }
	}
}
