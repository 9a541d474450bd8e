// Stand-in for PlayMaker's FsmVariables: an FSM's variables, an array per type, found by name
// (null for an unknown name), and the static GlobalVariables. A prefab file (or the globals file)
// declares them by setting the arrays, e.g. StringVariables = new[] { new FsmString("x") }.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmVariables
	{
		static FsmVariables s_GlobalVariables;

		/// <summary>
		/// The project's global variables, declared in Resources/PlayMakerGlobals.json (the FSM
		/// project's globals asset, in the prefab files' form of an FsmVariables) and read on first use.
		/// </summary>
		public static FsmVariables GlobalVariables
		{
			get
			{
				if (s_GlobalVariables == null)
				{
					TextAsset asset = Resources.Load<TextAsset>("PlayMakerGlobals");
					// A missing asset gives an empty set that stays cached. PlayMaker instead
					// takes its globals from a PlayMakerGlobals asset, not from a text file read
					// by PrefabReader.
					s_GlobalVariables = asset == null ? new FsmVariables() : PrefabReader.ReadObject<FsmVariables>(asset.text);
				}
				return s_GlobalVariables;
			}
		}

		/// <summary>
		/// PlayMaker's FsmVariables also keeps enum and array variables; this stub has only these
		/// thirteen typed arrays.
		/// </summary>
		[field: SerializeField] public FsmFloat[] FloatVariables { get; set; } = new FsmFloat[0];
		[field: SerializeField] public FsmInt[] IntVariables { get; set; } = new FsmInt[0];
		[field: SerializeField] public FsmBool[] BoolVariables { get; set; } = new FsmBool[0];
		[field: SerializeField] public FsmString[] StringVariables { get; set; } = new FsmString[0];
		[field: SerializeField] public FsmVector2[] Vector2Variables { get; set; } = new FsmVector2[0];
		[field: SerializeField] public FsmVector3[] Vector3Variables { get; set; } = new FsmVector3[0];
		[field: SerializeField] public FsmColor[] ColorVariables { get; set; } = new FsmColor[0];
		[field: SerializeField] public FsmRect[] RectVariables { get; set; } = new FsmRect[0];
		[field: SerializeField] public FsmQuaternion[] QuaternionVariables { get; set; } = new FsmQuaternion[0];
		[field: SerializeField] public FsmGameObject[] GameObjectVariables { get; set; } = new FsmGameObject[0];
		[field: SerializeField] public FsmObject[] ObjectVariables { get; set; } = new FsmObject[0];
		[field: SerializeField] public FsmMaterial[] MaterialVariables { get; set; } = new FsmMaterial[0];
		[field: SerializeField] public FsmTexture[] TextureVariables { get; set; } = new FsmTexture[0];

		public FsmFloat FindFsmFloat(string name)
		{
			return Find(FloatVariables, name);
		}

		public FsmInt FindFsmInt(string name)
		{
			return Find(IntVariables, name);
		}

		public FsmBool FindFsmBool(string name)
		{
			return Find(BoolVariables, name);
		}

		public FsmString FindFsmString(string name)
		{
			return Find(StringVariables, name);
		}

		public FsmVector2 FindFsmVector2(string name)
		{
			return Find(Vector2Variables, name);
		}

		public FsmVector3 FindFsmVector3(string name)
		{
			return Find(Vector3Variables, name);
		}

		public FsmColor FindFsmColor(string name)
		{
			return Find(ColorVariables, name);
		}

		public FsmRect FindFsmRect(string name)
		{
			return Find(RectVariables, name);
		}

		public FsmQuaternion FindFsmQuaternion(string name)
		{
			return Find(QuaternionVariables, name);
		}

		public FsmGameObject FindFsmGameObject(string name)
		{
			return Find(GameObjectVariables, name);
		}

		public FsmObject FindFsmObject(string name)
		{
			return Find(ObjectVariables, name);
		}

		public FsmMaterial FindFsmMaterial(string name)
		{
			return Find(MaterialVariables, name);
		}

		public FsmTexture FindFsmTexture(string name)
		{
			return Find(TextureVariables, name);
		}

		public FsmString GetFsmString(string name)
		{
			return Find(StringVariables, name);
		}

		public FsmGameObject GetFsmGameObject(string name)
		{
			return Find(GameObjectVariables, name);
		}

		static T Find<T>(T[] variables, string name) where T : NamedVariable
		{
			if (variables != null)
				foreach (T v in variables)
					if (v != null && v.Name == name)
						return v;
			return null;
		}
	}
}
