// Stand-in for what Unity's scenes and prefabs would hold, and for Object.Instantiate's copying.
// No scenes or prefabs ship: a component's serialized fields are filled the generic way — a
// component-typed field gets a child object named after the field carrying that component, a
// GameObject field or prefab path a placeholder object, lists empty lists, plain values keep their
// initializers. A placeholder makes any component or child that code asks of it. A GameObject
// field's placeholder is a prefab until the code uses it as a scene object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class SceneBuilder
	{
		public const int MaxDepth = 6;

		/// <summary>Called with each object that gets a component of the key type, after its fields are filled.</summary>
		public static readonly Dictionary<Type, Action<Component>> Prepare = new Dictionary<Type, Action<Component>>();

		/// <summary>
		/// Builds a scene's object: one object carrying the start class (under parent, if given),
		/// filled, then woken.
		/// </summary>
		public static Component BuildRoot(Type type, string name, GameObject parent = null)
		{
			var go = new GameObject(name) { placeholder = true };
			if (parent != null) go.transform.SetParent(parent.transform);
			Component c = Build(go, type);
			EngineLoop.Sync(go);
			return c;
		}

		/// <summary>A placeholder prefab: an asset object outside the scene.</summary>
		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true) { placeholder = true };
		}

		/// <summary>
		/// A GameObject field's placeholder is a prefab until the code uses it as a scene object
		/// (activates it or puts something under it): then it joins the scene under its owner.
		/// </summary>
		internal static void Promote(GameObject go)
		{
			if (!go.asset || ReferenceEquals(go.home, null) || go.home.gameObject.InAsset) return;
			go.asset = false;
			foreach (GameObject g in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
			{
				g.asset = false;
				EngineLoop.Register(g);
			}
			Transform home = go.home;
			go.home = null;
			go.transform.SetParent(home);
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name, parent.InAsset) { placeholder = true };
			go.transform.SetParent(parent.transform);
			return go;
		}

		internal static Component Build(GameObject go, Type type)
		{
			return Build(go, type, 0, new HashSet<Type>());
		}

		private static Component Build(GameObject go, Type type, int depth, HashSet<Type> path)
		{
			Component c = go.AddRaw(type);
			path = new HashSet<Type>(path) { type };
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(GameObject))
				{
					if (depth < MaxDepth) f.SetValue(c, new GameObject(f.Name, true) { placeholder = true, home = go.transform });
				}
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					Type concrete = Concrete(ft);
					if (concrete == null || depth >= MaxDepth || path.Contains(concrete)) continue;
					GameObject child = Child(go, f.Name);
					f.SetValue(c, concrete == typeof(Transform) ? child.transform : Build(child, concrete, depth + 1, path));
				}
				else if (typeof(Object).IsAssignableFrom(ft))
				{
					Type concrete = Concrete(ft);
					if (concrete != null) f.SetValue(c, Placeholder(concrete, f.Name));
				}
				else
				{
					InitList(c, f);
				}
			}
			if (Prepare.TryGetValue(type, out Action<Component> prepare)) prepare(c);
			return c;
		}

		/// <summary>Lists and arrays left null get empty ones, as Unity's serializer does.</summary>
		internal static void InitLists(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) == null) InitList(c, f);
			}
		}

		private static void InitList(Component c, FieldInfo f)
		{
			Type ft = f.FieldType;
			if (ft.IsArray)
			{
				f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
			}
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				f.SetValue(c, Activator.CreateInstance(ft));
			}
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; !Cloner.IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		private static Type Concrete(Type t)
		{
			if (!t.IsAbstract && !t.IsInterface) return t;
			if (t == typeof(Renderer)) return typeof(MeshRenderer);
			if (t == typeof(Collider)) return typeof(BoxCollider);
			return t.Assembly.GetTypes().FirstOrDefault(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface);
		}

		/// <summary>A blank asset of the type: a 1x1 texture, an empty material, a silent clip.</summary>
		public static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Texture)) type = typeof(Texture2D);
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	/// <summary>Object.Instantiate of a GameObject: the hierarchy with its components, fields copied.</summary>
	internal static class Cloner
	{
		internal static GameObject Clone(GameObject original)
		{
			return Clone(original, out Dictionary<Object, Object> map);
		}

		internal static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Copy(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
			}
			EngineLoop.Sync(root);
			return root;
		}

		private static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name) { placeholder = src.placeholder, layer = src.layer, tag = src.tag };
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParent(parent);
			foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component.constructing = go;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				Copy(child.gameObject, go.transform, map, pairs);
			}
			return go;
		}

		private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).SetEnabledRaw(b.enabled);
			for (Type t = src.GetType(); !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
			}
		}

		internal static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		private static object Map(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				if (map.TryGetValue(o, out Object mapped)) return mapped;
				// A GameObject field's placeholder of the original gets one of its own in the clone.
				if (o is GameObject g && g.asset && !ReferenceEquals(g.home, null) && map.TryGetValue(g.home, out Object home))
				{
					return map[o] = new GameObject(g.name, true) { placeholder = true, home = (Transform)home };
				}
				return o;
			}
			if (value is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Map(item, map));
				return copy;
			}
			return value;
		}
	}
}
