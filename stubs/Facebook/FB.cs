// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): Init completes and calls back at
// once; nobody is signed in, so a login or app request calls back at once with a cancelled result;
// app events and purchases are sent nowhere.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		static bool s_Initialized;

		public static bool IsInitialized
		{
			get { return s_Initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			s_Initialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
				callback(new LoginResult());
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (callback != null)
				callback(new AppRequestResult());
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}
	}
}
