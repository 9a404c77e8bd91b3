// The host's part of Unity: which class starts each scene, the few objects the code looks up by
// name, the frame loop, and the typed commands. Tests drive the game through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GALTETOR.API;
using UnityEngine;

namespace GALTETOR.Host
{
	public class Game
	{
		/// <summary>Scene name → the class that starts it.</summary>
		public static readonly Dictionary<string, string> Scenes = new Dictionary<string, string>
		{
			{ "Title", "GALTETOR.Pages.TitlePage" },
			{ "MainMenu", "GALTETOR.Views.MainMenuView" },
			{ "Play", "GALTETOR.Play.PlayManager" },
			{ "Dungeon", "GALTETOR.Pages.DungeonView" },
			{ "CreatorWeb", "GALTETOR.CreatorWeb.CreatorWebTopView" },
		};

		/// <summary>Longest game time one command may run before the game counts as settled.</summary>
		public const float MaxSettleSeconds = 60f;

		private readonly string _data;
		private readonly string _photo;
		private string _server;

		public Game(string dataDir = null, string serverUrl = null, string photo = null)
		{
			_data = dataDir;
			_server = serverUrl;
			_photo = photo;
		}

		public string ServerUrl { get { return _server; } }

		public void Start()
		{
			if (_data != null)
			{
				Directory.CreateDirectory(_data);
				Directory.SetCurrentDirectory(Path.GetFullPath(_data));
			}
			if (_server == null)
			{
				_server = "http://127.0.0.1:" + FreePort() + "/";
			}
			if (!_server.EndsWith("/")) _server += "/";
			StoreAPIs.BaseURL = _server;
			CreatorWebAPIs.BaseURL = _server;
			LCPhotoSelector.SourceImage = _photo == null ? null : Path.GetFullPath(_photo);
			EngineLoop.Reset();
			EngineLoop.SceneLoader = Load;
			Application.LoadLevel("Title");
			Settle();
		}

		public void Stop()
		{
			EngineLoop.Reset();
		}

		private static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Builds a scene from its start class; false when that class is not in the build.</summary>
		public static bool Load(string scene)
		{
			string typeName;
			Type type = Scenes.TryGetValue(scene, out typeName) ? typeof(StoreAPIs).Assembly.GetType(typeName) : null;
			if (type == null)
			{
				Console.WriteLine("Scene '" + scene + "' is not available.");
				return false;
			}
			var uiRoot = new GameObject("UI Root");
			uiRoot.AddComponent<UIRoot>();
			Component root = SceneBuilder.BuildRoot(type, scene, uiRoot);
			new GameObject("AudioManager").AddComponent<AudioManager>();
			NamedObjects(scene, root.gameObject);
			return true;
		}

		/// <summary>Objects that the code finds by name, and the slot numbers of the title.</summary>
		private static void NamedObjects(string scene, GameObject root)
		{
			if (scene == "Title")
			{
				Transform kamcord = root.transform.Find("_kamcordRootPrefab");
				kamcord.name = "Kamcord";
				kamcord.Find("KamcordPrefab");
				root.transform.Find("_frameRootPrefab").name = "Frame";
				for (int slot = 1; slot <= 3; slot++)
				{
					root.transform.Find("_openSlot" + slot + "Button").GetComponent<GALTETOR.Views.SlotButtonView>().Slot = slot;
				}
			}
			if (scene == "Play" || scene == "Dungeon")
			{
				SceneBuilder.BuildRoot(typeof(GALTETOR.Views.UserDebugDialogView), "UserDebugDialog", root.transform.parent.gameObject);
			}
		}

		/// <summary>Frames in a row with nothing timed pending after which the game counts as settled.</summary>
		public const int QuietFrames = 10;

		/// <summary>Runs frames until nothing timed has been pending for QuietFrames frames.</summary>
		public void Settle()
		{
			float start = Time.time;
			int quiet = 0;
			while (quiet < QuietFrames && Time.time - start < MaxSettleSeconds)
			{
				EngineLoop.Frame();
				quiet = EngineLoop.Busy ? 0 : quiet + 1;
			}
		}

		public void Wait(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end) EngineLoop.Frame();
			Settle();
		}

		/// <summary>Runs one typed command and returns what it reports.</summary>
		public string Run(string line)
		{
			string scene = Application.loadedLevelName;
			string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			string result;
			switch (words[0])
			{
				case "tap":
					result = words.Length < 2 ? "usage: tap NAME" : Tap(words[1]) ? null : "no active object " + words[1];
					break;
				case "type":
					result = words.Length < 2 ? "usage: type NAME TEXT" : Type(words[1], words.Length > 2 ? words[2] : string.Empty) ? null : "no active input " + words[1];
					break;
				case "wait":
					float seconds;
					if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					{
						return "usage: wait SECONDS\n";
					}
					Wait(seconds);
					result = null;
					break;
				case "show":
					return Show();
				case "open":
					if (words.Length < 2) return "usage: open URL\n";
					Open(words[1]);
					result = null;
					break;
				default:
					return "unknown command: " + words[0] + " (tap, type, wait, show, open, quit)\n";
			}
			var sb = new StringBuilder();
			if (result != null) sb.AppendLine(result);
			if (Application.loadedLevelName != scene) sb.AppendLine("[scene " + Application.loadedLevelName + "]");
			return sb.ToString();
		}

		/// <summary>Clicks the object as NGUI does: its OnClick handlers run (a button only when enabled).</summary>
		public bool Tap(string name)
		{
			GameObject go = Find(name);
			if (go == null) return false;
			go.SendMessage("OnClick");
			Settle();
			return true;
		}

		/// <summary>Sets the input's value (its onChange runs) and submits it (onSubmit).</summary>
		public bool Type(string name, string text)
		{
			GameObject go = Find(name);
			UIInput input = go == null ? null : go.GetComponents<UIInput>().FirstOrDefault() ?? go.GetComponentsInChildren<UIInput>().FirstOrDefault();
			if (input == null) return false;
			input.value = text;
			input.Submit();
			Settle();
			return true;
		}

		/// <summary>The app is opened from a link: absoluteURL is set and the app resumes.</summary>
		public void Open(string url)
		{
			Application.absoluteURL = url;
			EngineLoop.ApplicationPause(false);
			Settle();
		}

		/// <summary>The active labels, inputs and buttons with their paths and text.</summary>
		public string Show()
		{
			var sb = new StringBuilder();
			sb.AppendLine("[scene " + Application.loadedLevelName + "]");
			foreach (GameObject go in ActiveObjects())
			{
				string path = PathOf(go);
				foreach (UILabel label in go.GetComponents<UILabel>())
				{
					if (!string.IsNullOrEmpty(label.text)) sb.AppendLine("label  " + path + " \"" + label.text + "\"");
				}
				foreach (UIInput input in go.GetComponents<UIInput>())
				{
					sb.AppendLine("input  " + path + " \"" + input.value + "\"");
				}
				foreach (UIButton button in go.GetComponents<UIButton>())
				{
					UILabel label = go.GetComponentsInChildren<UILabel>().FirstOrDefault(l => !string.IsNullOrEmpty(l.text));
					sb.AppendLine("button " + path + (label != null ? " \"" + label.text + "\"" : string.Empty) + (button.isEnabled ? string.Empty : " (disabled)"));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// An active object by name or by the end of its path ("a/b/c"); a part "name#2" is the
		/// second sibling of that name.
		/// </summary>
		public GameObject Find(string spec)
		{
			string[] parts = spec.Trim('/').Split('/');
			foreach (GameObject go in ActiveObjects())
			{
				List<string> path = Segments(go);
				if (path.Count < parts.Length) continue;
				bool match = true;
				for (int i = 0; i < parts.Length && match; i++)
				{
					string seg = path[path.Count - parts.Length + i];
					string part = parts[i];
					match = part.Contains("#") ? seg == part : seg.Split('#')[0] == part || seg == part + "#1";
				}
				if (match) return go;
			}
			return null;
		}

		private static IEnumerable<GameObject> ActiveObjects()
		{
			IEnumerable<GameObject> roots = Roots();
			var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (!t.gameObject.activeInHierarchy) continue;
				yield return t.gameObject;
				for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
			}
		}

		private static IEnumerable<GameObject> Roots()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.transform.parent == null);
		}

		public static string PathOf(GameObject go) { return string.Join("/", Segments(go)); }

		private static List<string> Segments(GameObject go)
		{
			var segs = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				IEnumerable<Transform> siblings = t.parent != null
					? Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i))
					: Roots().Select(r => r.transform);
				List<Transform> same = siblings.Where(s => s.name == t.name).ToList();
				segs.Insert(0, same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name);
			}
			return segs;
		}
	}
}
