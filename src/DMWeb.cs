using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// The base of the game's web client (NetManager): the server address and the request envelope.
/// </summary>
public class DMWeb : MonoBehaviour
{
	public static DMWeb instance;
	public string serverUrl = string.Empty;

	/// <summary>
	/// A query suffix that keeps caches from answering a request, e.g. "?" + a random number.
	/// </summary>
	public static string AddRandomValue(string prefix)
	{
		return prefix + Random.Range(0, int.MaxValue);
	}

	public class DMWebPeer
	{
		/// <summary>
		/// {"id":user id,"method":method,"pack":pack}, as the web client's own requests.
		/// </summary>
		public static JSONNode MakeJson(string method)
		{
			return JSONNode.Parse(NetManager.MakeString(DMNative.personID, method));
		}
	}
}
