using UnityEngine;

/// <summary>
/// Moves a camera's object between two transforms as TweenTransform does: world position and
/// rotation (a camera's scale does not matter). With no `from`, it starts where the object stood
/// when it was first sampled. The camera's own settings are left alone.
/// </summary>
public class TweenTransformCamera : UITweener
{
	public Transform from;
	public Transform to;

	bool cached;
	Vector3 startPos;
	Quaternion startRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (from == null && !cached)
		{
			cached = true;
			startPos = transform.position;
			startRot = transform.rotation;
		}
		Vector3 pos = from != null ? from.position : startPos;
		Quaternion rot = from != null ? from.rotation : startRot;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
	}
}
