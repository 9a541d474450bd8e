using System;

public class GetTimeForTotalSecond
{
	/// <summary>
	/// The device clock in ticks.
	/// </summary>
	public static long GetCurrentTimeTick()
	{
		return DateTime.Now.Ticks;
	}
}
