/*
 * Checks that NetManager builds login requests carrying the person id and pack. It also checks
 * that DmError drops the send queue and records the error, and that the version address is derived
 * from serverUrl.
 */
using DMSimpleJSON;
using UnityEngine;
using Xunit;

public class WebClientTests
{
	[Fact]
	public void TheWebClientBuildsRequestsAndReportsAnErrorAfterDroppingTheQueue()
	{
		World.Fresh();
		NetManager net = NetManager.netMng;
		Assert.Equal("DMNetwork", net.gameObject.name);
		Assert.Same(net, DMWeb.instance);
		// After World.Fresh, the default NetManager sets this local version address.
		Assert.Equal("http://127.0.0.1:8080/fb2version", Tables.rootJson["login"]["fb2version"].Value);
		string id = DMNative.personID;
		try
		{
			// personID and pack are static, so finally restores them for later tests.
			DMNative.personID = "p1";
			Tables.rootJson["login"]["pack"] = "7";
			net.SetPack("/DB/login/pack");
			Assert.Equal("{\"id\":\"p1\",\"method\":\"weLogin\",\"pack\":\"7\"}", NetManager.MakeString("p1", "weLogin"));
			JSONNode request = net.MakeJson("weLogin");
			Assert.Equal("p1", request["id"].Value);
			Assert.Equal("7", request["pack"].Value);
			Assert.Equal(request.ToString(), DMWeb.DMWebPeer.MakeJson("weLogin").ToString());
		}
		finally
		{
			DMNative.personID = id;
			NetManager.pack = "0";
		}
		DMWebPlayMaker.sendList.Add(JSON.Parse("{\"method\":\"weBuy\"}"));
		// DmError is expected to empty sendList, store the error under error/web and raise the
		// error event on the FSM.
		net.DmError((JSONClass)JSON.Parse("{\"error\":\"timeout\"}"));
		Assert.Empty(DMWebPlayMaker.sendList);
		Assert.Equal("timeout", Tables.rootJson["error"]["web"]["error"].Value);
		Assert.Equal("NET / WEB ERROR", PlayMakerFSM.FindFsmOnGameObject(net.gameObject, "FSM").Fsm.LastEvent);
	}

	[Theory]
	[InlineData("http://192.168.0.7:80/fb2web", "http://192.168.0.21:8888/fb2version")]
	[InlineData("https://example.test/api/v2/fb2web", "https://example.test/api/v2/fb2version")]
	[InlineData("fb2web", "fb2version")]
	public void TheVersionAddressFollowsTheServerAddress(string serverUrl, string version)
	{
		World.Fresh();
		GameObject go = new GameObject("net");
		// The object stays inactive while serverUrl is set, so the component's startup on
		// activation sees the new address.
		go.SetActive(false);
		go.AddComponent<NetManager>().serverUrl = serverUrl;
		go.SetActive(true);
		Assert.Equal(version, Tables.rootJson["login"]["fb2version"].Value);
	}
}
