// Stand-in for PlayMaker's action attributes and their enums (ActionCategory, Tooltip,
// RequiredField, UIHint, CheckForComponent, CompoundArray, HasFloatSlider): editor metadata,
// nothing here reads it.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Only some of PlayMaker's categories are declared here; the real enum has many more.
	/// </summary>
	public enum ActionCategory
	{
		Animation,
		Audio,
		Camera,
		Effects,
		Logic,
		Particle,
		StateMachine,
		Time
	}

	public enum UIHint
	{
		Variable,
		FsmName,
		FsmString,
		Script
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category)
		{
		}

		public ActionCategoryAttribute(ActionCategory category)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		/// <summary>
		/// The text is dropped in this stub; PlayMaker's attribute keeps it for its editor.
		/// </summary>
		public TooltipAttribute(string text)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint hint)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public CheckForComponentAttribute(Type type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CompoundArrayAttribute : Attribute
	{
		public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute
	{
		public HasFloatSliderAttribute(float minValue, float maxValue)
		{
		}
	}
}
