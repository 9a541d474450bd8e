// Stand-in for the Facebook SDK for Unity's result types (Facebook.Unity): the cancelled result
// that a dialog the user closed gives (no error, Cancelled true, no token or request id). The
// interfaces are src's (src/Facebook/Unity/ResultInterfaces.cs).
using System.Collections.Generic;

namespace Facebook.Unity
{
	internal class CancelledResult : IResult
	{
		readonly Dictionary<string, object> m_Dictionary = new Dictionary<string, object> { { "cancelled", true } };

		public string Error
		{
			get { return null; }
		}

		public IDictionary<string, object> ResultDictionary
		{
			get { return m_Dictionary; }
		}

		public string RawResult
		{
			get { return "{\"cancelled\":true}"; }
		}

		public bool Cancelled
		{
			get { return true; }
		}
	}

	internal class LoginResult : CancelledResult, ILoginResult
	{
		public AccessToken AccessToken
		{
			get { return null; }
		}
	}

	internal class AppRequestResult : CancelledResult, IAppRequestResult
	{
		public string RequestID
		{
			get { return null; }
		}

		public IEnumerable<string> To
		{
			get { return new string[0]; }
		}
	}
}
