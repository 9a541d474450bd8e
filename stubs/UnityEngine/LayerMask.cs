// Stand-in for UnityEngine.LayerMask (Unity engine): layer names to numbers.
namespace UnityEngine
{
	[System.Serializable]
	public struct LayerMask
	{
		// Unity's built-in layers. The project's own layers ("Land", "Object", ...) live in its
		// settings, which are not here: each new name takes the next free user layer (8..31).
		static readonly System.Collections.Generic.Dictionary<string, int> s_Layers = new System.Collections.Generic.Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public static int NameToLayer(string layerName)
		{
			lock (s_Layers)
			{
				int layer;
				if (!s_Layers.TryGetValue(layerName, out layer))
				{
					layer = s_Layers.Count + 3;
					if (layer > 31)
						return -1;
					s_Layers.Add(layerName, layer);
				}
				return layer;
			}
		}
	}
}
