using UnityEngine;

/// <summary>
/// Tweens a plain number: thisVlaue goes from `from` to `to`, and callbackObject is called after
/// each update so its owner can show the value.
/// </summary>
public class TweenValue : UITweener
{
	public float from = 0f;
	public float to = 1f;
	public float thisVlaue;
	public EventDelegate.Callback callbackObject;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Weighted so that factor 1 gives exactly `to`; callers compare thisVlaue with to.
		thisVlaue = from * (1f - factor) + to * factor;
		if (callbackObject != null)
			callbackObject();
	}

	public override void SetStartToCurrentValue()
	{
		from = thisVlaue;
	}

	public override void SetEndToCurrentValue()
	{
		to = thisVlaue;
	}
}
