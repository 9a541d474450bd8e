using UnityEngine;

/// <summary>
/// Tweens the fillAmount of the sprite on the same object from `from` to `to`.
/// </summary>
public class TweenSpritFillAmount : UITweener
{
	public float from = 0f;
	public float to = 1f;

	UIBasicSprite sprite
	{
		get { return GetComponent<UIBasicSprite>(); }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (sprite != null)
			sprite.fillAmount = from * (1f - factor) + to * factor;
	}

	public override void SetStartToCurrentValue()
	{
		if (sprite != null)
			from = sprite.fillAmount;
	}

	public override void SetEndToCurrentValue()
	{
		if (sprite != null)
			to = sprite.fillAmount;
	}
}
