// Stand-in for the game engine (UnityEngine): Resources, reading text, prefab descriptions and clip placeholders from Resources.Root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] s_AudioExtensions = { ".wav", ".ogg", ".mp3", ".clip" };
		const string PrefabExtension = ".prefab.json";

		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>Stand-in only: the folder holding the resource files (default &lt;AppContext.BaseDirectory&gt;/Resources).</summary>
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Filter(LoadAsset(Normalize(path)), systemTypeInstance);
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			List<Object> result = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
			{
				SortedSet<string> assets = new SortedSet<string>(StringComparer.Ordinal);
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
					string asset = AssetPath(rel);
					if (asset != null)
						assets.Add(asset);
				}
				foreach (string asset in assets)
				{
					Object o = Filter(LoadAsset(asset), systemTypeInstance);
					if (o != null)
						result.Add(o);
				}
			}
			else
			{
				Object o = Filter(LoadAsset(path), systemTypeInstance);
				if (o != null)
					result.Add(o);
			}
			return result.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is released: the cache keeps every loaded asset and the operation is already
			// finished, whereas Unity unloads assets that are no longer referenced.
			return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
		}

		internal static void ResetCache()
		{
			lock (s_Cache)
				s_Cache.Clear();
		}

		static string Normalize(string path)
		{
			return (path ?? string.Empty).Replace('\\', '/').Trim('/');
		}

		static string AssetPath(string relativeFile)
		{
			if (relativeFile.EndsWith(PrefabExtension, StringComparison.OrdinalIgnoreCase))
				return relativeFile.Substring(0, relativeFile.Length - PrefabExtension.Length);
			string ext = Path.GetExtension(relativeFile).ToLowerInvariant();
			if (Array.IndexOf(s_TextExtensions, ext) >= 0 || Array.IndexOf(s_AudioExtensions, ext) >= 0)
				return relativeFile.Substring(0, relativeFile.Length - ext.Length);
			return null;
		}

		static Object Filter(Object o, Type type)
		{
			if (o == null || type == null)
				return o;
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Object LoadAsset(string path)
		{
			lock (s_Cache)
			{
				Object cached;
				if (s_Cache.TryGetValue(path, out cached) && cached != null)
					return cached;
			}
			Object made = Read(path);
			if (made != null)
				lock (s_Cache)
					s_Cache[path] = made;
			return made;
		}

		static Object Read(string path)
		{
			if (path.Length == 0)
				return null;
			string baseFile = Path.Combine(Root, path);
			string name = Path.GetFileName(path);
			try
			{
				if (File.Exists(baseFile + PrefabExtension))
					return Prefabs.LoadTemplate(baseFile + PrefabExtension, name);
				foreach (string ext in s_TextExtensions)
					if (File.Exists(baseFile + ext))
						return new TextAsset(name, File.ReadAllText(baseFile + ext, Encoding.UTF8));
				foreach (string ext in s_AudioExtensions)
				{
					if (!File.Exists(baseFile + ext))
						continue;
					// Only the file's existence is checked and the audio file is never read,
					// unlike Unity, which loads its data.
					return new AudioClip(name);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}
}
