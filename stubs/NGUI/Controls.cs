// Stand-in for NGUI's UIWidgetContainer, UIButton, UIToggle, UIProgressBar, UISlider, UIScrollBar
// and UIScrollView: the controls keep their values ([SerializeField], so Instantiate copies them);
// a toggle flips on a click and tells its onChange list; nothing is drawn or dragged.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButton : UIWidgetContainer
{
	/// <summary>
	/// The project's own addition: while set, UICamera.Notify delivers input only to this widget's
	/// object and the objects under it.
	/// </summary>
	public static UIWidgetContainer blockWidget;
}

public class UIToggle : UIWidgetContainer
{
	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	[SerializeField] bool m_Value;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>On or off; a change runs onChange with current set to this toggle.</summary>
	public bool value
	{
		get { return m_Value; }
		set
		{
			if (m_Value == value)
				return;
			m_Value = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	/// <summary>Sets the value (src sends "Set" to a skill button).</summary>
	public void Set(bool state)
	{
		value = state;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] float m_Value = 1f;

	/// <summary>0 to 1.</summary>
	public float value
	{
		get { return m_Value; }
		set { m_Value = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
	/// <summary>Brings the bar's look up to its value; there is nothing drawn to bring up.</summary>
	public void ForceUpdate()
	{
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	/// <summary>
	/// Moves the content to where the scroll bars say; the stand-in has no clipped panel or content
	/// to move, so the bars' values are all there is.
	/// </summary>
	public void UpdatePosition()
	{
	}
}
