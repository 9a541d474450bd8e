// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it moves its factor from 0
// to 1 (or back) over duration seconds of unscaled time after delay, samples its value each frame,
// and at the end turns itself off and runs onFinished once. Linear, played once. Time.timeScale is
// ignored, as NGUI's tweens ignore it by default.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_Factor;
	bool m_Forward = true;
	bool m_Begun;
	float m_DelayLeft;

	/// <summary>Where the tween is, 0 (from) to 1 (to).</summary>
	public float tweenFactor
	{
		get { return m_Factor; }
		set { m_Factor = Mathf.Clamp01(value); }
	}

	void Update()
	{
		float delta = Time.unscaledDeltaTime;
		if (!m_Begun)
		{
			m_Begun = true;
			m_DelayLeft = delay;
		}
		if (m_DelayLeft > 0f)
		{
			m_DelayLeft -= delta;
			if (m_DelayLeft > 0f)
				return;
			delta = -m_DelayLeft;
			m_DelayLeft = 0f;
		}
		float step = duration > 0f ? delta / duration : 1f;
		m_Factor += m_Forward ? step : -step;
		bool finished = m_Forward ? m_Factor >= 1f : m_Factor <= 0f;
		if (finished)
			m_Factor = m_Forward ? 1f : 0f;
		Sample(m_Factor, finished);
		if (!finished)
			return;
		// Turned off first, so a handler may play the tween again.
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// <summary>Shows the value at this factor.</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Plays towards to (forward) or from; the factor goes on from where it is.</summary>
	public void Play(bool forward)
	{
		m_Forward = forward;
		enabled = true;
	}

	/// <summary>Back to the start of the present direction, the delay to wait again.</summary>
	public void ResetToBeginning()
	{
		m_Begun = false;
		m_Factor = m_Forward ? 0f : 1f;
		Sample(m_Factor, false);
	}

	public virtual void SetStartToCurrentValue()
	{
	}

	public virtual void SetEndToCurrentValue()
	{
	}
}
