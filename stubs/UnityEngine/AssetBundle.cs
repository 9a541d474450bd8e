// Stand-in for UnityEngine.AssetBundle (Unity engine). A bundle's bytes here are a plain JSON
// description of its one asset: a prefab file (see PrefabReader.cs) gives that GameObject, and
// {"type":"Texture2D"|"Material"|"AnimationClip"|"RuntimeAnimatorController"|...,"name":...,
// "shader":...} an asset of that type, blank but for the other members the description sets, as a
// prefab's component fields are set (a clip's length and curves, a controller's states). Other
// bytes are no bundle (null).
using System;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		Object m_Main;

		public Object mainAsset
		{
			get { return m_Main; }
		}

		/// <summary>A bundle holds one asset, whatever name it is asked by.</summary>
		public Object LoadAsset(string name)
		{
			return m_Main;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null)
				return null;
			try
			{
				string text = Encoding.UTF8.GetString(binary);
				using (JsonDocument doc = JsonDocument.Parse(text))
				{
					JsonElement root = doc.RootElement;
					JsonElement v;
					AssetBundle bundle = new AssetBundle();
					if (!root.TryGetProperty("type", out v))
					{
						bundle.m_Main = PrefabReader.Read(text);
						return bundle;
					}
					Type type = Type.GetType("UnityEngine." + v.GetString());
					if (type == null || !typeof(Object).IsAssignableFrom(type))
						return null;
					Object asset = (Object)Activator.CreateInstance(type, true);
					asset.name = root.TryGetProperty("name", out v) ? v.GetString() : string.Empty;
					Material mat = asset as Material;
					if (mat != null)
						mat.shader = Shader.Find(root.TryGetProperty("shader", out v) ? v.GetString() : "Standard");
					foreach (JsonProperty p in root.EnumerateObject())
						if (p.Name != "type" && p.Name != "name" && p.Name != "shader")
							PrefabReader.SetMember(asset, p.Name, p.Value, null);
					bundle.m_Main = asset;
					return bundle;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && m_Main != null)
				Engine.DestroyNow(m_Main);
			Engine.DestroyNow(this);
		}
	}
}
