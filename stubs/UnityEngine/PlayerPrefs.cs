// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in memory and written by Save to
// PlayerPrefs.json under the persistent data path, from where the next run reads them.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> i { get; set; } = new Dictionary<string, int>();
		}

		static Store s_Store;

		static string FilePath
		{
			get { return Path.Combine(Engine.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store store
		{
			get
			{
				if (s_Store == null)
				{
					try
					{
						s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
					}
					catch (System.Exception)
					{
					}
					if (s_Store == null)
						s_Store = new Store();
				}
				return s_Store;
			}
		}

		internal static void Unload()
		{
			s_Store = null;
		}

		public static bool HasKey(string key)
		{
			return store.s.ContainsKey(key) || store.i.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			s_Store = new Store();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Engine.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}

		static void Remove(string key)
		{
			store.s.Remove(key);
			store.i.Remove(key);
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return store.s.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			store.s[key] = value;
		}

		public static int GetInt(string key)
		{
			int v;
			return store.i.TryGetValue(key, out v) ? v : 0;
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			store.i[key] = value;
		}
	}
}
