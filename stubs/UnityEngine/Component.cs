// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, Transform): the hierarchy,
// Unity's lifecycle order and coroutines, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject constructing;

		protected Component()
		{
			gameObject = constructing;
		}

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		internal override bool Alive { get { return !destroyed && gameObject != null && !gameObject.destroyed; } }
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				EngineLoop.Sync(gameObject);
			}
		}

		internal void SetEnabledRaw(bool value) { _enabled = value; }

		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnabled;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { EngineLoop.Stop(c => c == routine); }

		public void StopCoroutine(IEnumerator routine) { EngineLoop.Stop(c => c.owner == this && c.routine == routine); }

		public void StopAllCoroutines() { EngineLoop.Stop(c => c.owner == this); }

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>Parent, children and the local placement of an object (no rendering).</summary>
	public class Transform : Component, IEnumerable
	{
		private Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// A plain field here, not tied to localRotation; in Unity localEulerAngles reads and
		/// writes the same rotation, so setting one here leaves the other unchanged.
		/// </summary>
		public Vector3 localEulerAngles;

		public Vector3 position
		{
			// Only the parent's position is added, so parent rotation and scale never move the
			// child, unlike Unity, where they do.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// <summary>
		/// The parent's rotation is not combined here, unlike Unity, where rotation is in world
		/// space.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>The object becomes the parent's last child, also when the parent stays the same.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (!ReferenceEquals(p, null) && p.gameObject.asset && !gameObject.InAsset) SceneBuilder.Promote(p.gameObject);
			if (!ReferenceEquals(_parent, null)) _parent.children.Remove(this);
			// worldPositionStays is ignored and localPosition is kept, so the world position moves
			// with the new parent even when the flag is true, unlike Unity.
			_parent = p;
			if (!ReferenceEquals(p, null)) p.children.Add(this);
			EngineLoop.Sync(gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t._parent, null)) t = t._parent;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public int GetChildCount() { return children.Count; }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// A child by name or path; on a placeholder object a missing child is made as a placeholder.
		/// </summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (next == null && t.gameObject.placeholder)
				{
					next = SceneBuilder.Child(t.gameObject, part).transform;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; !ReferenceEquals(t, null); t = t._parent)
			{
				if (ReferenceEquals(t, p)) return true;
			}
			return false;
		}

		public void SetAsLastSibling()
		{
			if (ReferenceEquals(_parent, null)) return;
			_parent.children.Remove(this);
			_parent.children.Add(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (ReferenceEquals(_parent, null)) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Math.Max(0, Math.Min(index, _parent.children.Count)), this);
		}

		public int GetSiblingIndex() { return ReferenceEquals(_parent, null) ? 0 : _parent.children.IndexOf(this); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}
}
