/*
 * Writes an error message to the Unity console through Debug.LogError.
 */
using UnityEngine;

public class DMLog
{
	public static void ErrorLog(string message)
	{
		Debug.LogError(message);
	}
}
