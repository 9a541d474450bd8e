/*
 * Plays the sibling Animation's last enabled clip by hand. It zeroes Unity's speed and each
 * LateUpdate advances time by DMTime's deltaTime times the saved speed. It restores the speed on
 * disable, or when a non-looping clip ends.
 */
using UnityEngine;

public class DMSmoothAnimation : MonoBehaviour
{
	private float speed;
	private AnimationState state;

	void OnEnable()
	{
		state = null;
		SetState();
	}

	void OnDisable()
	{
		// Gives the clip back to Unity's own playback at its original speed.
		if (state != null)
			state.speed = speed;
	}

	bool SetState()
	{
		if (state != null)
			return true;

		foreach (AnimationState i in this.GetComponent<Animation>())
		{
			if (!i.enabled)
				continue;

			state = i;
		}

		if (state == null)
			return false;

		speed = state.speed;
		state.speed = 0f;
		return true;
	}

	void LateUpdate()
	{
		if (!SetState())
			return;

		state.time += DMTime.instance.deltaTime * speed;
		
		if (state.wrapMode != WrapMode.Loop && state.time >= state.length)
		{
			state.speed = speed;
			enabled = false;
		}
	}
}
