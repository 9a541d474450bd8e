using UnityEngine;

/// <summary>
/// The game's own clock: milliseconds for timeouts, and a frame delta that slow motion
/// (Time.timeScale) does not slow down.
/// </summary>
public class DMTime
{
	public static DMTime instance = new DMTime();

	public float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	public static int time2Time()
	{
		return System.Environment.TickCount;
	}
}
