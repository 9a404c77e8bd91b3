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
		public const float MaxSettleSeconds = 5f;

		private readonly string _data;
		private readonly string _photo;
		private string _server;
		/// <summary>The stand-in server the host started (none with --server).</summary>
		private static GALTETOR.Server.GameServer _ownServer;

		public Game(string dataDir = null, string serverUrl = null, string photo = null)
		{
			_data = dataDir;
			_server = serverUrl;
			_photo = photo;
		}

		public string ServerUrl { get { return _server; } }

		/// <summary>
		/// What the game's prefabs hold beyond their fields: a radio group's option buttons, and
		/// the tab that shows first in the editors.
		/// </summary>
		static Game()
		{
			SceneBuilder.Prepare[typeof(GALTETOR.Views.RadioButtonGroup)] = group => {
				for (int i = 1; i <= RadioOptions; i++)
				{
					var option = new GameObject("Option" + i);
					option.transform.SetParent(group.transform);
					new GameObject("RadioButton").AddComponent<GALTETOR.Views.RadioButton>().transform.SetParent(option.transform);
				}
			};
			// A picker's items (a label each) centre themselves on a click, in the grid that
			// centres them.
			SceneBuilder.Prepare[typeof(GALTETOR.Views.Picker)] = picker => {
				var grid = (UIGrid)Field(picker, "_grid");
				Field(picker, "_centerOnChild", grid.gameObject.AddComponent<UICenterOnChild>());
				var element = (GameObject)Field(picker, "_element");
				element.AddComponent<UICenterOnClick>();
				GameObject label = SceneBuilder.Prefab("Label");
				label.AddComponent<UILabel>();
				label.transform.SetParent(element.transform);
			};
			// The effect chooser shows every effect the game defines, each with its button.
			SceneBuilder.Prepare[typeof(GALTETOR.Pages.EffectSelectView)] = view => {
				var table = (UITable)Field(view, "_table");
				var panels = new GALTETOR.Views.EffectUVPanel[Effects];
				for (int i = 0; i < panels.Length; i++)
				{
					var cell = new GameObject("Effect" + (i + 1));
					cell.transform.SetParent(table.transform);
					panels[i] = new GameObject("EffectUVPanel").AddComponent<GALTETOR.Views.EffectUVPanel>();
					panels[i].transform.SetParent(cell.transform);
					new GameObject("Button").AddComponent<UIButton>().transform.SetParent(cell.transform);
				}
				Field(view, "_evs", panels);
			};
			// The play scene's opening, ending and town start hidden; PlayManager shows each in turn.
			SceneBuilder.Prepare[typeof(GALTETOR.Play.PlayManager)] = play => {
				foreach (string screen in new[] { "_opening", "_ending", "_town" }) play.transform.Find(screen).gameObject.SetActive(false);
			};
			// The information mark shows only when the code turns it on.
			SceneBuilder.Prepare[typeof(GALTETOR.Views.MainMenuView)] = menu => menu.transform.Find("_infoNoticeMark").gameObject.SetActive(false);
			SceneBuilder.Prepare[typeof(GALTETOR.Pages.Database)] = page => ShowFirst(page, "_databaseCharacter", "_databaseItem", "_databaseMonster", "_databaseSystem");
			SceneBuilder.Prepare[typeof(GALTETOR.Pages.TownEdit)] = page => ShowFirst(page, "_generalEdit", "_shopEdit", "_blacksmithEdit", "_storageEdit");
			// The dungeon menu's parts sit in the panels that the code fades, all closed at first,
			// as is the stairs dialog.
			SceneBuilder.Prepare[typeof(GALTETOR.Views.MenuView)] = menu => {
				Inside(menu, "_mainMenu", "_mainWidget", "_menuGrid");
				Inside(menu, "_informationPanel", "_informationView");
				Inside(menu, "_itemMenu", "_itemGrid", "_inventoryCountLabel", "_sortButton");
				Inside(menu, "_itemConfirmPanel", "_itemUseButton", "_itemPutButton", "_itemThrowButton", "_itemTextLabel");
				Inside(menu, "_settingPanel", "_bgmButton", "_seButton");
			};
			SceneBuilder.Prepare[typeof(GALTETOR.Views.ConfirmNextFloorDialog)] = dialog => TweenAlpha.Begin(dialog.gameObject, 0f, 0f);
			// A dungeon row's number label carries the name that DungeonListView renumbers by.
			SceneBuilder.Prepare[typeof(GALTETOR.Views.DungeonListButton)] = row => ((Component)Field(row, "_numberLabel")).gameObject.name = "Label (Num)";
			// The dungeon's battle-effect panels, used in turn.
			SceneBuilder.Prepare[typeof(GALTETOR.Pages.DungeonView)] = view => {
				var panels = (List<GALTETOR.Views.EffectUVPanel>)Field(view, "_effectViews");
				for (int i = 1; i <= DungeonEffectViews; i++)
				{
					panels.Add((GALTETOR.Views.EffectUVPanel)SceneBuilder.BuildRoot(typeof(GALTETOR.Views.EffectUVPanel), "_effectView" + i, view.gameObject));
				}
			};
		}

		/// <summary>The battle effects the game defines (EffectIdList ids 1 to 31).</summary>
		public const int Effects = 31;

		/// <summary>Battle-effect panels of the dungeon scene.</summary>
		public const int DungeonEffectViews = 3;

		/// <summary>Option buttons of every radio group (the most any of the game's choices has).</summary>
		public const int RadioOptions = 4;

		/// <summary>Reads (or, given a value, sets) a serialized field of a prefab's component.</summary>
		private static object Field(Component c, string name, object value = null)
		{
			var f = c.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (value != null) f.SetValue(c, value);
			return f.GetValue(c);
		}

		/// <summary>Puts the fields' objects under the panel field's object, and closes the panel (alpha 0).</summary>
		private static void Inside(Component c, string panel, params string[] fields)
		{
			GameObject go = ((Component)Field(c, panel)).gameObject;
			foreach (string f in fields) ((Component)Field(c, f)).transform.SetParent(go.transform);
			TweenAlpha.Begin(go, 0f, 0f);
		}

		private static void ShowFirst(Component page, params string[] tabs)
		{
			foreach (string tab in tabs.Skip(1))
			{
				page.transform.Find(tab).gameObject.SetActive(false);
			}
		}

		public void Start()
		{
			if (_data != null)
			{
				Directory.CreateDirectory(_data);
				Directory.SetCurrentDirectory(Path.GetFullPath(_data));
			}
			if (_server == null)
			{
				// A restart in the same folder keeps the stand-in server and what was posted to it.
				string folder = Directory.GetCurrentDirectory();
				if (_ownServer == null || _ownServer.Folder != folder)
				{
					if (_ownServer != null) _ownServer.Stop();
					_ownServer = new GALTETOR.Server.GameServer(folder, FreePort());
					_ownServer.Start();
				}
				_server = _ownServer.Url;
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
			if (_ownServer != null) _ownServer.Stop();
			_ownServer = null;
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
			// NGUI's UI Root carries the camera that turns touches into presses (UIJoystick reads it).
			var uiCamera = new GameObject("Camera");
			uiCamera.AddComponent<Camera>();
			uiCamera.AddComponent<UICamera>();
			uiCamera.transform.SetParent(uiRoot.transform);
			Component root = SceneBuilder.BuildRoot(type, scene, uiRoot);
			new GameObject("AudioManager").AddComponent<AudioManager>();
			NamedObjects(scene, root.gameObject);
			return true;
		}

		/// <summary>Objects that the code finds by name, and the slot numbers of the title.</summary>
		private static void NamedObjects(string scene, GameObject root)
		{
			// The link watcher's prefab, which the scenes instantiate, carries its component.
			Resources.Load<GameObject>("Prefabs/Other/WatchUrlScheme").GetComponent<GALTETOR.Views.WatchUrlScheme>();
			if (scene == "Title")
			{
				// The title's prefab fields themselves (not children of the title) carry these names.
				var kamcord = (GameObject)Field(root.GetComponent<GALTETOR.Pages.TitlePage>(), "_kamcordRootPrefab");
				kamcord.name = "Kamcord";
				kamcord.transform.Find("KamcordPrefab");
				kamcord.GetComponent<GALTETOR.Views.KamcordObject>();
				((GameObject)Field(root.GetComponent<GALTETOR.Pages.TitlePage>(), "_frameRootPrefab")).name = "Frame";
				for (int slot = 1; slot <= 3; slot++)
				{
					root.transform.Find("_openSlot" + slot + "Button").GetComponent<GALTETOR.Views.SlotButtonView>().Slot = slot;
				}
			}
			if (scene == "Play" || scene == "Dungeon")
			{
				// The dialog starts closed; its open button stands outside it.
				var debug = SceneBuilder.BuildRoot(typeof(GALTETOR.Views.UserDebugDialogView), "UserDebugDialog", root.transform.parent.gameObject);
				((Component)Field(debug, "_debugButton")).transform.SetParent(root.transform.parent);
				TweenAlpha.Begin(debug.gameObject, 0f, 0f);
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
				case "touch":
					float x, y;
					string[] xy = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (xy.Length < 3 || !float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
					{
						return "usage: touch X Y\n";
					}
					Touch(x, y);
					result = null;
					break;
				case "hold":
					string[] h = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					float hx = 0, hy = 0, hs = 0;
					if (h.Length < 5 || !float.TryParse(h[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hx) || !float.TryParse(h[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hy) || !float.TryParse(h[4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hs))
					{
						return "usage: hold NAME DX DY SECONDS\n";
					}
					result = Hold(h[1], hx, hy, hs) ? null : "no active object " + h[1];
					break;
				case "show":
					return Show();
				case "open":
					if (words.Length < 2) return "usage: open URL\n";
					Open(words[1]);
					result = null;
					break;
				default:
					return "unknown command: " + words[0] + " (tap, type, touch, hold, wait, show, open, quit)\n";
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

		/// <summary>A press and release at a screen point (pixels of the 640x1136 screen, origin bottom-left).</summary>
		public void Touch(float x, float y)
		{
			Input.Touch(x, y);
			Settle();
		}

		/// <summary>
		/// A finger held on the object (a joystick, a hold button) DX DY screen pixels from its
		/// centre for SECONDS of game time, then lifted: NGUI's OnPress(true), the frames, OnPress(false),
		/// OnClick.
		/// </summary>
		public bool Hold(string name, float dx, float dy, float seconds)
		{
			GameObject go = Find(name);
			if (go == null) return false;
			Vector3 centre = UICamera.mainCamera.WorldToScreenPoint(go.transform.position);
			UICamera.currentTouchID = -1;
			UICamera.currentTouch = UICamera.GetTouch(-1);
			UICamera.currentTouch.pos = new Vector2(centre.x + dx, centre.y + dy);
			go.SendMessage("OnPress", true);
			float end = Time.time + seconds;
			while (Time.time < end) EngineLoop.Frame();
			go.SendMessage("OnPress", false);
			// Lifted where it was pressed: NGUI counts that as a click too.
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

		/// <summary>The visible labels, inputs, buttons and other clickable objects with their paths and text.</summary>
		public string Show()
		{
			var sb = new StringBuilder();
			sb.AppendLine("[scene " + Application.loadedLevelName + "]");
			foreach (GameObject go in ActiveObjects().Where(g => !FadedOut(g)))
			{
				string path = PathOf(go);
				foreach (UILabel label in go.GetComponents<UILabel>())
				{
					bool inputText = go.transform.parent != null && go.transform.parent.GetComponents<UIInput>().Any(i => i.label == label);
					if (!string.IsNullOrEmpty(label.text) && !inputText) sb.AppendLine("label  " + path + " \"" + label.text.Replace("\n", "\\n") + "\"");
				}
				foreach (UIInput input in go.GetComponents<UIInput>())
				{
					sb.AppendLine("input  " + path + " \"" + (input.label != null ? input.label.text : input.value) + "\"");
				}
				if (go.GetComponents<UIButton>().Length == 0 && go.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, System.Type.EmptyTypes, null) != null))
				{
					sb.AppendLine("tap    " + path);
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
				if (match && !FadedOut(go)) return go;
			}
			return null;
		}

		/// <summary>
		/// Faded to alpha 0 by a TweenAlpha on it or above it (a window closed with FadeClose whose
		/// object stays): NGUI never presses such widgets.
		/// </summary>
		private static bool FadedOut(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t.gameObject.GetComponents<TweenAlpha>().Any(a => a.value < 0.001f)) return true;
			}
			return false;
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
