// Stand-in for PlayMaker's FsmVar, VariableType and FsmAnimationCurve: FsmVar is a value of any
// variable type; it holds a literal in its typed field, or reads a bound variable (NamedVar) into
// that field on UpdateValue. FsmAnimationCurve holds a curve.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
	public enum VariableType
	{
		Float,
		Int,
		Bool,
		GameObject,
		String,
		Vector2,
		Vector3,
		Color,
		Rect,
		Material,
		Texture,
		Quaternion,
		Object
	}

	[Serializable]
	public class FsmVar
	{
		[SerializeField] VariableType type;
		[SerializeField] NamedVariable namedVar;

		public float floatValue;
		public int intValue;
		public bool boolValue;
		public string stringValue;
		public Vector2 vector2Value;
		public Vector3 vector3Value;
		public Color colorValue;
		public Rect rectValue;
		public Quaternion quaternionValue;
		public GameObject gameObjectValue;
		public Material materialValue;
		public Texture textureValue;
		public Object objectReference;

		public VariableType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>The variable this value is bound to; null for a literal value.</summary>
		public NamedVariable NamedVar
		{
			get { return namedVar; }
			set { namedVar = value; }
		}

		/// <summary>Reads the bound variable, if any, into the typed field of Type.</summary>
		public void UpdateValue()
		{
			if (namedVar == null)
				return;
			object v = namedVar.RawValue;
			switch (type)
			{
				case VariableType.Float: floatValue = (float)v; break;
				case VariableType.Int: intValue = (int)v; break;
				case VariableType.Bool: boolValue = (bool)v; break;
				case VariableType.GameObject: gameObjectValue = (GameObject)v; break;
				case VariableType.String: stringValue = (string)v; break;
				case VariableType.Vector2: vector2Value = (Vector2)v; break;
				case VariableType.Vector3: vector3Value = (Vector3)v; break;
				case VariableType.Color: colorValue = (Color)v; break;
				case VariableType.Rect: rectValue = (Rect)v; break;
				case VariableType.Material: materialValue = (Material)v; break;
				case VariableType.Texture: textureValue = (Texture)v; break;
				case VariableType.Quaternion: quaternionValue = (Quaternion)v; break;
				case VariableType.Object: objectReference = (Object)v; break;
			}
		}

		/// <summary>The typed field of Type, boxed.</summary>
		public object GetValue()
		{
			switch (type)
			{
				case VariableType.Float: return floatValue;
				case VariableType.Int: return intValue;
				case VariableType.Bool: return boolValue;
				case VariableType.GameObject: return gameObjectValue;
				case VariableType.String: return stringValue;
				case VariableType.Vector2: return vector2Value;
				case VariableType.Vector3: return vector3Value;
				case VariableType.Color: return colorValue;
				case VariableType.Rect: return rectValue;
				case VariableType.Material: return materialValue;
				case VariableType.Texture: return textureValue;
				case VariableType.Quaternion: return quaternionValue;
				default: return objectReference;
			}
		}
	}

	[Serializable]
	public class FsmAnimationCurve
	{
		public AnimationCurve curve = new AnimationCurve();
	}
}
