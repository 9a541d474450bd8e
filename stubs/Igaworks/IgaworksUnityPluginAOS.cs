// Stand-in for the IGAWorks Unity plugin for Android (IgaworksUnityAOS.IgaworksUnityPluginAOS):
// sessions, analytics (Adbrix) and push (LiveOps) calls that are sent nowhere.
namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public static void InitPlugin()
		{
		}

		public static class Common
		{
			public static void startApplication()
			{
			}

			public static void startSession()
			{
			}

			public static void endSession()
			{
			}

			public static void setUserId(string userId)
			{
			}
		}

		public static class Adbrix
		{
			public static void retention(string action)
			{
			}

			public static void buy(string item)
			{
			}

			public static void firstTimeExperience(string activityName)
			{
			}
		}

		public static class LiveOps
		{
			public static void initialize()
			{
			}

			public static void resume()
			{
			}

			public static void enableService(bool enable)
			{
			}

			public static void setNotificationIconName(string name)
			{
			}

			public static void setTargetingData(string key, string value)
			{
			}
		}
	}
}
