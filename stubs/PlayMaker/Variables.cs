// Stand-in for PlayMaker's variable types (NamedVariable and FsmFloat, FsmInt, FsmBool, FsmString,
// FsmVector2, FsmVector3, FsmColor, FsmRect, FsmQuaternion, FsmGameObject, FsmObject, FsmMaterial,
// FsmTexture): a name and a value. A variable is "None" when it is set to use a variable but names
// none. Serializable, so Instantiate copies them and a prefab file can declare them by name and value.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public abstract class NamedVariable
	{
		[SerializeField] string name = string.Empty;
		[SerializeField] bool useVariable;

		protected NamedVariable()
		{
		}

		protected NamedVariable(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool UseVariable
		{
			get { return useVariable; }
			set { useVariable = value; }
		}

		public bool IsNone
		{
			get { return useVariable && string.IsNullOrEmpty(name); }
		}

		/// <summary>The value as an object (FsmVar reads a bound variable through it).</summary>
		public abstract object RawValue { get; }

		public override string ToString()
		{
			object v = RawValue;
			return v == null ? "None" : v.ToString();
		}
	}

	[Serializable]
	public class FsmFloat : NamedVariable
	{
		[SerializeField] float value;

		public FsmFloat()
		{
		}

		public FsmFloat(string name) : base(name)
		{
		}

		public float Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmFloat(float value)
		{
			return new FsmFloat { Value = value };
		}
	}

	[Serializable]
	public class FsmInt : NamedVariable
	{
		[SerializeField] int value;

		public FsmInt()
		{
		}

		public FsmInt(string name) : base(name)
		{
		}

		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmInt(int value)
		{
			return new FsmInt { Value = value };
		}
	}

	[Serializable]
	public class FsmBool : NamedVariable
	{
		[SerializeField] bool value;

		public FsmBool()
		{
		}

		public FsmBool(string name) : base(name)
		{
		}

		public bool Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmBool(bool value)
		{
			return new FsmBool { Value = value };
		}
	}

	[Serializable]
	public class FsmString : NamedVariable
	{
		[SerializeField] string value = string.Empty;

		public FsmString()
		{
		}

		public FsmString(string name) : base(name)
		{
		}

		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmString(string value)
		{
			return new FsmString { Value = value };
		}
	}

	/// <summary>
	/// No implicit conversion from Vector2 here, unlike PlayMaker's FsmVector2, so a literal is set
	/// through Value or a prefab file.
	/// </summary>
	[Serializable]
	public class FsmVector2 : NamedVariable
	{
		[SerializeField] Vector2 value;

		public FsmVector2()
		{
		}

		public FsmVector2(string name) : base(name)
		{
		}

		public Vector2 Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	[Serializable]
	public class FsmVector3 : NamedVariable
	{
		[SerializeField] Vector3 value;

		public FsmVector3()
		{
		}

		public FsmVector3(string name) : base(name)
		{
		}

		public Vector3 Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmVector3(Vector3 value)
		{
			return new FsmVector3 { Value = value };
		}
	}

	[Serializable]
	public class FsmColor : NamedVariable
	{
		[SerializeField] Color value;

		public FsmColor()
		{
		}

		public FsmColor(string name) : base(name)
		{
		}

		public Color Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}

		public static implicit operator FsmColor(Color value)
		{
			return new FsmColor { Value = value };
		}
	}

	/// <summary>
	/// No implicit conversion from Rect in this stub, unlike PlayMaker's FsmRect.
	/// </summary>
	[Serializable]
	public class FsmRect : NamedVariable
	{
		[SerializeField] Rect value;

		public FsmRect()
		{
		}

		public FsmRect(string name) : base(name)
		{
		}

		public Rect Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	/// <summary>
	/// No implicit conversion from Quaternion in this stub, unlike PlayMaker's FsmQuaternion.
	/// </summary>
	[Serializable]
	public class FsmQuaternion : NamedVariable
	{
		[SerializeField] Quaternion value;

		public FsmQuaternion()
		{
		}

		public FsmQuaternion(string name) : base(name)
		{
		}

		public Quaternion Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	/// <summary>
	/// No implicit conversion from GameObject in this stub, unlike PlayMaker's FsmGameObject, so
	/// code that assigns a GameObject straight to a field of this type does not compile against it.
	/// </summary>
	[Serializable]
	public class FsmGameObject : NamedVariable
	{
		[SerializeField] GameObject value;

		public FsmGameObject()
		{
		}

		public FsmGameObject(string name) : base(name)
		{
		}

		public GameObject Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	[Serializable]
	public class FsmObject : NamedVariable
	{
		[SerializeField] Object value;

		public FsmObject()
		{
		}

		public FsmObject(string name) : base(name)
		{
		}

		public Object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	[Serializable]
	public class FsmMaterial : NamedVariable
	{
		[SerializeField] Material value;

		public FsmMaterial()
		{
		}

		public FsmMaterial(string name) : base(name)
		{
		}

		public Material Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}

	[Serializable]
	public class FsmTexture : NamedVariable
	{
		[SerializeField] Texture value;

		public FsmTexture()
		{
		}

		public FsmTexture(string name) : base(name)
		{
		}

		public Texture Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
		}
	}
}
