// Stand-in for NGUI's TweenAlpha, TweenColor, TweenPosition, TweenRotation, TweenScale and
// TweenTransform: each moves one value of its object from `from` to `to` as its factor goes.
using UnityEngine;

/// <summary>The alpha of the widget on the same object (kept here when it has none).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float m_Alpha = 1f;

	float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : m_Alpha;
		}
		set
		{
			m_Alpha = value;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
				rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}

/// <summary>The colour of the widget on the same object (kept here when it has none).</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color m_Color = Color.white;

	Color value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : m_Color;
		}
		set
		{
			m_Color = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float f = 1f - factor;
		value = new Color(from.r * f + to.r * factor, from.g * f + to.g * factor, from.b * f + to.b * factor, from.a * f + to.a * factor);
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}

/// <summary>The local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}

/// <summary>The local rotation, from and to as Euler angles in degrees.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(from * (1f - factor) + to * factor);
	}

	public override void SetStartToCurrentValue()
	{
		from = value.eulerAngles;
	}

	public override void SetEndToCurrentValue()
	{
		to = value.eulerAngles;
	}
}

/// <summary>The local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}

/// <summary>
/// Position, rotation and scale between two transforms, in world space; with no `from`, from where
/// the object stood when it was first sampled.
/// </summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool m_Cached;
	Vector3 m_StartPos;
	Quaternion m_StartRot;
	Vector3 m_StartScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (from == null && !m_Cached)
		{
			m_Cached = true;
			m_StartPos = transform.position;
			m_StartRot = transform.rotation;
			m_StartScale = transform.localScale;
		}
		Vector3 pos = from != null ? from.position : m_StartPos;
		Quaternion rot = from != null ? from.rotation : m_StartRot;
		Vector3 scale = from != null ? from.localScale : m_StartScale;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
		transform.localScale = scale * (1f - factor) + to.localScale * factor;
	}
}
