// Stand-in for UnityEngine.Debug (Unity engine): writes to the console (and Engine.Logged).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Engine.Log("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Engine.Log("Error: " + message);
		}

		public static void LogException(System.Exception exception)
		{
			Engine.Log("Exception: " + exception);
		}
	}
}
