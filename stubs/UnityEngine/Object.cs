// Stand-in for the Unity engine (UnityEngine.Object and its attributes): keeps state and draws
// nothing. Unity's "fake null" is kept: a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextId;
		private readonly int _id = ++_nextId;
		private string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public int GetInstanceID() { return _id; }

		internal virtual bool Alive { get { return !destroyed; } }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || !x.Alive;
			bool yNull = ReferenceEquals(y, null) || !y.Alive;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.Alive; }

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && !Alive);
		}

		public override int GetHashCode() { return _id; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { EngineLoop.Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { EngineLoop.Destroy(obj, t); }

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				// The root of the target's hierarchy is marked kept, so a child target keeps its
				// whole tree; Unity only accepts root objects and logs a warning for a child.
				go.transform.root.gameObject.keep = true;
			}
		}

		/// <summary>
		/// A GameObject is cloned with its children and components; references that point inside
		/// the original point at the clone's own objects. Other objects are copied field by field.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			if (original is GameObject go)
			{
				return Cloner.Clone(go);
			}
			if (original is Component c)
			{
				GameObject clone = Cloner.Clone(c.gameObject, out Dictionary<Object, Object> map);
				return map[c];
			}
			var copy = (Object)original.MemberwiseCloneObject();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && c.Alive) return c;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>Every live active object of the type (a GameObject type gives the objects themselves).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && c.Alive));
			}
			return found.ToArray();
		}

		internal object MemberwiseCloneObject() { return MemberwiseClone(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}
}
