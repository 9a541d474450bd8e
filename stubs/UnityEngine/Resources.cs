// Stand-in for UnityEngine.Resources (Unity engine): loads from the Resources/ folder beside the
// program, by path without extension and ignoring case. A text file gives a TextAsset, a
// .prefab file (a plain JSON description of a GameObject) gives a prefab GameObject, an art or
// sound file a blank placeholder of its kind (or the asset that a plain form in the file describes,
// as AssetBundle.cs reads it); anything else is null. Loads are cached.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, List<string>> s_Index;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".exr" };
		static readonly string[] s_SoundExt = { ".wav", ".ogg", ".mp3", ".aif" };

		internal static void ClearCache()
		{
			s_Index = null;
			s_Cache.Clear();
		}

		static Dictionary<string, List<string>> Index
		{
			get
			{
				if (s_Index == null)
				{
					s_Index = new Dictionary<string, List<string>>();
					if (Directory.Exists(Engine.resourcesPath))
					{
						foreach (string file in Directory.GetFiles(Engine.resourcesPath, "*", SearchOption.AllDirectories))
						{
							string rel = Path.GetRelativePath(Engine.resourcesPath, file).Replace('\\', '/');
							string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
							if (!s_Index.ContainsKey(key))
								s_Index[key] = new List<string>();
							s_Index[key].Add(file);
						}
					}
				}
				return s_Index;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			List<string> files;
			if (path == null || !Index.TryGetValue(path.Replace('\\', '/').ToLowerInvariant(), out files))
				return null;
			foreach (string file in files)
			{
				Type kind = KindOf(file);
				if (kind == null || !systemTypeInstance.IsAssignableFrom(kind))
					continue;
				Object obj;
				if (!s_Cache.TryGetValue(file, out obj) || obj == null)
				{
					obj = Read(file, kind);
					obj.name = Path.GetFileNameWithoutExtension(file);
					s_Cache[file] = obj;
				}
				return obj;
			}
			return null;
		}

		static Type KindOf(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".prefab")
				return typeof(GameObject);
			if (Array.IndexOf(s_TextExt, ext) >= 0)
				return typeof(TextAsset);
			if (Array.IndexOf(s_ImageExt, ext) >= 0)
				return typeof(Texture2D);
			if (Array.IndexOf(s_SoundExt, ext) >= 0)
				return typeof(AudioClip);
			switch (ext)
			{
				case ".controller":
					return typeof(RuntimeAnimatorController);
				case ".anim":
					return typeof(AnimationClip);
				case ".mat":
					return typeof(Material);
				case ".shader":
					return typeof(Shader);
			}
			return null;
		}

		static Object Read(string file, Type kind)
		{
			if (kind == typeof(GameObject))
				return PrefabReader.Read(File.ReadAllText(file));
			if (kind == typeof(TextAsset))
				return new TextAsset(File.ReadAllBytes(file));
			// An asset file may hold the plain form of a bundle's asset (e.g. a material's shader).
			AssetBundle plain = AssetBundle.LoadFromMemory(File.ReadAllBytes(file));
			if (plain != null && kind.IsInstanceOfType(plain.mainAsset))
				return plain.mainAsset;
			return (Object)Activator.CreateInstance(kind, true);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
