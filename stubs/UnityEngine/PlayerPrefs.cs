// Stand-in for the game engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, int> s_Ints;
		static Dictionary<string, float> s_Floats;
		static Dictionary<string, string> s_Strings;

		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, float> floats { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static void Load()
		{
			if (s_Ints != null)
				return;
			s_Ints = new Dictionary<string, int>();
			s_Floats = new Dictionary<string, float>();
			s_Strings = new Dictionary<string, string>();
			try
			{
				string path = FilePath;
				if (!File.Exists(path))
					return;
				Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
				if (store == null)
					return;
				if (store.ints != null)
					s_Ints = store.ints;
				if (store.floats != null)
					s_Floats = store.floats;
				if (store.strings != null)
					s_Strings = store.strings;
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
			}
		}

		static void Remove(string key)
		{
			s_Ints.Remove(key);
			s_Floats.Remove(key);
			s_Strings.Remove(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (s_Lock)
			{
				Load();
				return s_Ints.TryGetValue(key, out int v) ? v : defaultValue;
			}
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			lock (s_Lock)
			{
				Load();
				return s_Floats.TryGetValue(key, out float v) ? v : defaultValue;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			lock (s_Lock)
			{
				Load();
				return s_Strings.TryGetValue(key, out string v) ? v : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				Load();
				Remove(key);
				s_Ints[key] = value;
				// Every set and DeleteKey rewrites the whole file at once, while Unity keeps
				// changes in memory and writes them to disk on Save or when the application quits.
				Write();
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_Lock)
			{
				Load();
				Remove(key);
				s_Floats[key] = value;
				Write();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				Load();
				Remove(key);
				s_Strings[key] = value ?? string.Empty;
				Write();
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				Load();
				return s_Ints.ContainsKey(key) || s_Floats.ContainsKey(key) || s_Strings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				Load();
				Remove(key);
				Write();
			}
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				Load();
				Write();
			}
		}

		static void Write()
		{
			try
			{
				Store store = new Store { ints = s_Ints, floats = s_Floats, strings = s_Strings };
				File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
			}
		}

		internal static void ResetCache()
		{
			lock (s_Lock)
			{
				s_Ints = null;
				s_Floats = null;
				s_Strings = null;
			}
		}
	}
}
