/*
 * Builds small JSON messages tagged with a channel code and a method name. It wraps each one in a
 * DMGooglePlay SendP2P envelope after passing it through DMGooglePlay.p2pEncryption, then hands
 * the parsed envelope to FB2Native.SendP2P. When destroyed, the component releases itself from
 * DMGooglePlay.instance.
 */
using UnityEngine;
using DMGoogleAND;

public class DMGoogleP2P : MonoBehaviour
{
	public string code;

	public string Init(string code = "common")
	{
		this.code = code;
		return code;
	}

	void OnDestroy()
	{
		DMGooglePlay.instance.ReleaseP2P (this);
	}

	public string MakeData(string method)
	{

		// Doubled braces emit literal JSON braces, so code "common" and method "ready" give
		// {"code":"common","method":"ready"}.
		return string.Format("{{\"code\":\"{0}\",\"method\":\"{1}\"}}", code, method);
	}
	public static string MakeData(string code, string method)
	{

		return string.Format("{{\"code\":\"{0}\",\"method\":\"{1}\"}}", code, method);
	}


	public void Send(DMSimpleJSON.JSONNode json)
	{
		SendJson (json.ToString());
	}

	public void Send(string method)
	{
		SendJson (MakeData(method));
	}

	void SendJson(string jsonStr)
	{
		string json = string.Format ("{{\"class\":\"DMGooglePlay\",\"method\":\"SendP2P\",\"p2p\":\"{0}\"}}", DMGooglePlay.p2pEncryption(jsonStr));
		FB2Native.SendP2P(DMSimpleJSON.JSONNode.Parse(json));
    }
}
