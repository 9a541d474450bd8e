using UnityEngine;

/// <summary>
/// Tweens the value of the UIProgressBar (or slider) on the same object from `from` to `to`.
/// </summary>
public class TweenProgress : UITweener
{
	public float from = 0f;
	public float to = 1f;

	UIProgressBar bar
	{
		get { return GetComponent<UIProgressBar>(); }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (bar != null)
			bar.value = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		if (bar != null)
			from = bar.value;
	}

	public override void SetEndToCurrentValue()
	{
		if (bar != null)
			to = bar.value;
	}
}
