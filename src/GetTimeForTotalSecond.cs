using System;

public class GetTimeForTotalSecond
{
	/// <summary>
	/// The device clock in ticks since the Unix epoch, so its whole seconds fit the int that
	/// callers subtract a saved counter from.
	/// </summary>
	public static long GetCurrentTimeTick()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
	}
}
