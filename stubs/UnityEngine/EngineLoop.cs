// Stand-in for the Unity engine's player loop: the live objects, the lifecycle calls in Unity's
// order (Awake, OnEnable, Start, Update, coroutines, LateUpdate, OnDisable, OnDestroy), deferred
// Destroy and Application.LoadLevel at the end of the frame. The host program runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int readyFrame;
		internal float readyTime;
		internal Coroutine waitFor;
		internal WWW waitWww;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class EngineLoop
	{
		private static readonly List<GameObject> live = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static string pendingLevel;

		/// <summary>Builds the named scene; false when the scene is not available.</summary>
		public static Func<string, bool> SceneLoader;

		internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.destroyed).ToList(); }

		internal static void Register(GameObject go) { live.Add(go); }

		/// <summary>Level load or a timed wait (coroutine, delayed destroy, web request) is pending.</summary>
		public static bool Busy
		{
			get
			{
				return pendingLevel != null || WWW.InFlight || destroyQueue.Count > 0 ||
					coroutines.Any(c => !c.done && c.waitFor == null && c.waitWww == null && c.readyTime > Time.time);
			}
		}

		public static string PendingLevel { get { return pendingLevel; } }

		internal static MethodInfo FindMethod(Type type, string name, int parameters = -1)
		{
			var key = (type, name, parameters);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && (parameters < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == parameters));
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a lifecycle or message method; an exception is logged as Unity does.</summary>
		internal static void Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			try
			{
				object r = m.Invoke(mb, args.Length == m.GetParameters().Length ? args : new object[0]);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		private static void Message(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m != null) Call(mb, m, args);
		}

		/// <summary>
		/// Brings every behaviour under go into line with its object's activity: Awake once the
		/// object is active, OnEnable / OnDisable as it turns on and off; coroutines of an inactive
		/// object stop.
		/// </summary>
		internal static void Sync(GameObject go)
		{
			if (ReferenceEquals(go, null) || go.destroyed || go.InAsset) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (active && !mb.awoken)
				{
					mb.awoken = true;
					Message(mb, "Awake");
				}
				bool wanted = active && mb.enabled && !mb.destroyed;
				if (wanted && !mb.onEnabled)
				{
					mb.onEnabled = true;
					Message(mb, "OnEnable");
				}
				else if (!wanted && mb.onEnabled)
				{
					mb.onEnabled = false;
					Message(mb, "OnDisable");
				}
				if (!active) Stop(r => r.owner == mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Sync(child.gameObject);
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					DestroyComponent(c);
				}
				go.destroyed = true;
				Transform p = go.transform.parent;
				if (!ReferenceEquals(p, null)) p.children.Remove(go.transform);
				live.Remove(go);
			}
			else if (obj is Transform tr)
			{
				DestroyNow(tr.gameObject);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Message(mb, "OnDisable");
				}
				if (mb.awoken) Message(mb, "OnDestroy");
				Stop(r => r.owner == mb);
			}
			c.destroyed = true;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(which).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		private static void Step(Coroutine c)
		{
			c.waitFor = null;
			c.waitWww = null;
			try
			{
				if (!c.routine.MoveNext())
				{
					Finish(c);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			c.readyFrame = Time.frameCount + 1;
			c.readyTime = 0f;
			// WaitForEndOfFrame falls through to the one-frame wait, so it resumes in the next
			// frame's coroutine pass after Update; Unity resumes it at the end of the same frame.
			if (y is WaitForSeconds w)
			{
				c.readyTime = Time.time + w.seconds;
			}
			else if (y is Coroutine other)
			{
				c.waitFor = other;
			}
			else if (y is IEnumerator nested)
			{
				c.waitFor = c.owner.StartCoroutine(nested);
			}
			else if (y is WWW www)
			{
				c.waitWww = www;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		private static bool Ready(Coroutine c)
		{
			if (c.waitFor != null) return c.waitFor.done;
			if (c.waitWww != null) return c.waitWww.isDone;
			return Time.frameCount >= c.readyFrame && Time.time >= c.readyTime;
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			// FixedUpdate is never sent in this loop, though Unity's player loop calls it.
			WWW.WaitForRequests();
			Time.Advance();

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.started && mb.onEnabled && !mb.destroyed)
				{
					mb.started = true;
					Message(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.onEnabled && !mb.destroyed) Message(mb, "Update");
			}
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.Alive || !c.owner.gameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (Ready(c)) Step(c);
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.onEnabled && !mb.destroyed) Message(mb, "LateUpdate");
			}
			EndOfFrame();
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return live.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		private static void EndOfFrame()
		{
			foreach (KeyValuePair<float, Object> d in destroyQueue.Where(d => d.Key <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.Value);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in live.Where(g => g.transform.parent == null && !g.keep).ToList())
				{
					DestroyNow(go);
				}
				Application.loadedLevelName = level;
				if (SceneLoader == null || !SceneLoader(level))
				{
					Debug.Log("Scene '" + level + "' is not available.");
				}
			}
		}

		internal static void LoadLevel(string name) { pendingLevel = name; }

		/// <summary>Sends OnApplicationPause to every live behaviour, as when the app goes to or leaves the background.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.onEnabled) Message(mb, "OnApplicationPause", paused);
			}
		}

		/// <summary>Destroys every object, kept ones too, and clears the loop (a fresh start).</summary>
		public static void Reset()
		{
			foreach (GameObject go in live.Where(g => g.transform.parent == null).ToList())
			{
				DestroyNow(go);
			}
			live.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			WWW.CancelAll();
		}
	}
}
