// Stand-in for the Unity engine's static services: Application (scene loads at the end of the
// frame), Time (a fixed step per frame, no real sleeping), Debug (prints), PlayerPrefs (kept in a
// file in the current folder), Resources (blank placeholders: no assets ship), Screen and Input (the host's touches).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Unknown }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>A desktop value: the save functions then write to the current folder.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }

		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static int targetFrameRate = -1;

		/// <summary>The link the app was opened with (set by the host's "open" command).</summary>
		public static string absoluteURL = string.Empty;

		public static void LoadLevel(string name) { EngineLoop.LoadLevel(name); }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }

		public static float time { get; private set; }

		public static float realtimeSinceStartup { get { return time; } }

		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

		public static void LogException(Exception e) { Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace); }
	}

	/// <summary>Settings kept in "PlayerPrefs.json" in the current folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		private static string _path;
		private static Dictionary<string, string> _values;

		private static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json");
				if (_values == null || path != _path)
				{
					_path = path;
					_values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
						: new Dictionary<string, string>();
				}
				return _values;
			}
		}

		private static void Set(string key, string value)
		{
			Values[key] = value;
			File.WriteAllText(_path, JsonSerializer.Serialize(_values));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}

		public static void SetFloat(string key, float value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { Set(key, value); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) File.WriteAllText(_path, JsonSerializer.Serialize(_values));
		}

		public static void DeleteAll()
		{
			Values.Clear();
			File.Delete(_path);
		}

		public static void Save() { }
	}

	/// <summary>
	/// No assets ship: a prefab path gives a placeholder prefab (the same one for the same path), a
	/// texture, material or clip path a blank one of that type.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			string folder = path.Split('/')[0];
			Type type = folder == "Prefabs" ? typeof(GameObject)
				: folder == "Material" || folder == "Materials" ? typeof(Material)
				: folder == "Audio" || folder == "Sounds" || folder == "BGM" || folder == "SE" ? typeof(AudioClip)
				: typeof(Texture2D);
			return Load(path, type);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (_loaded.TryGetValue(key, out Object o) && o) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
			{
				o = SceneBuilder.Prefab(name);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				o = SceneBuilder.Prefab(name).GetComponent(type);
			}
			else
			{
				o = SceneBuilder.Placeholder(type, name);
			}
			_loaded[key] = o;
			return o;
		}
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 1136;
	}

	/// <summary>The pointer: the host's touch is a press and release at a screen point in one frame.</summary>
	public static class Input
	{
		private static Vector3 _position;
		private static int _touchFrame = -1;

		/// <summary>A press and release at the screen point (pixels, origin bottom-left) during the next frame.</summary>
		public static void Touch(float x, float y)
		{
			_position = new Vector3(x, y, 0);
			_touchFrame = Time.frameCount + 1;
		}

		public static Vector3 mousePosition { get { return _position; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == _touchFrame; }

		public static bool GetMouseButtonUp(int button) { return GetMouseButtonDown(button); }

		public static bool GetMouseButton(int button) { return GetMouseButtonDown(button); }
	}
}
