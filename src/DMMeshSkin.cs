using UnityEngine;
using System.IO;

/// <summary>
/// The mesh parts of a character read from a ".meshSkin" asset: an int count, then for each part
/// its name, its scene material key (a shader name) and its texture GUID.
/// </summary>
public class DMMeshSkin : DMObject
{
	public class MeshSkin
	{
		public string name;
		public string material;
		public string textureGuid;
	}

	public class MeshSkinList : Object
	{
		public MeshSkin[] meshSkins;

		public MeshSkinList(BinaryReader br)
		{
			meshSkins = new MeshSkin[br.ReadInt32()];
			for(int i = 0; i < meshSkins.Length; i++)
			{
				MeshSkin skin = new MeshSkin();
				skin.name = br.ReadString();
				skin.material = br.ReadString();
				skin.textureGuid = br.ReadString();
				meshSkins[i] = skin;
			}
		}
	}

	public DMMeshSkin(string guid, MeshSkinList list) : base(guid, list)
	{
	}
}
