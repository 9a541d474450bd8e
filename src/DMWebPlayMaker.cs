using System.Collections.Generic;
using DMSimpleJSON;

/// <summary>
/// The web requests that FSMs queue for the web client.
/// </summary>
public class DMWebPlayMaker
{
	public static List<JSONNode> sendList = new List<JSONNode>();

	public static void ClearSendList()
	{
		sendList.Clear();
	}
}
