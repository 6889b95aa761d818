// Stand-in for the Unity engine's data and platform services (UnityEngine): PlayerPrefs, JsonUtility,
// Resources, AssetBundle, Application, Time, Screen, Input and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }
	public enum KeyCode { None, Escape }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ColoringBook");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string identifier = "com.belmeto.coloring.adult";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace); }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static void PressKey(KeyCode key) { pressed.Add(key); }
		internal static void ClearFrame() { pressed.Clear(); Lean.Touch.LeanTouch.ClearFrame(); }
	}

	/// <summary>Saved in playerprefs.json in persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (values == null || loadedFrom != file)
				{
					loadedFrom = file;
					values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values)); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
	}

	/// <summary>Public fields only, as Unity's serializer.</summary>
	public static class JsonUtility
	{
		internal static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers = { info => { foreach (var p in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList()) info.Properties.Remove(p); } }
			}
		};
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static Object Read(string file, Type type, string name)
		{
			Object asset;
			if (type == typeof(SVGImporter.SVGAsset)) asset = JsonUtility.FromJson<SVGImporter.SVGAsset>(File.ReadAllText(file));
			else if (type == typeof(Sprite)) asset = new Sprite();
			else asset = new TextAsset(File.ReadAllText(file));
			asset.name = name;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			var name = Path.GetFileName(path);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
			return file == null ? null : (T)Read(file, typeof(T), name);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (T)Read(f, typeof(T), Path.GetFileNameWithoutExtension(f))).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
	}

	/// <summary>A bundle is a JSON file: {"assets":[{"name", "type": TextAsset|Sprite|SVGAsset, "text", "svg"}]}.</summary>
	public class AssetBundle : Object
	{
		readonly List<Object> assets = new List<Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			var bundle = new AssetBundle();
			using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
				foreach (var entry in doc.RootElement.GetProperty("assets").EnumerateArray())
				{
					Object asset;
					switch (entry.GetProperty("type").GetString())
					{
						case "SVGAsset": asset = entry.GetProperty("svg").Deserialize<SVGImporter.SVGAsset>(JsonUtility.options); break;
						case "Sprite": asset = new Sprite(); break;
						default: asset = new TextAsset(entry.GetProperty("text").GetString()); break;
					}
					asset.name = entry.GetProperty("name").GetString();
					bundle.assets.Add(asset);
				}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object { return assets.OfType<T>().FirstOrDefault(a => a.name == name); }
		public T[] LoadAllAssets<T>() where T : Object { return assets.OfType<T>().ToArray(); }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var a in assets) a.destroyed = true;
			destroyed = true;
		}
	}
}
