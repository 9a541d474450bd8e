/// <summary>
/// The vibration option, kept for the device.
/// </summary>
public class DeviceVibrate
{
	public static bool vibrate;
}
