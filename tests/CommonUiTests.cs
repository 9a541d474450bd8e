/*
 * Tests FB2CommonUI and the UI_Common object it loads, plus several NGUI-based components: a
 * popup, the nickname check, a radar diagram and the card dictionary. Common builds an FB2CommonUI
 * action on a given FSM from a method and name/value pairs and runs it through Act from
 * NguiActionTests. The tests then read the events and variables on the common UI's own FSM. Each
 * test calls World.Fresh and clears the uiCommon global, so the first action finds no common UI
 * and creates one. The Escape tests step the engine so a key press is handled in an update.
 */
using System;
using System.Linq;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static NguiActionTests;

public class CommonUiTests
{
	/// <summary>The project's global FSM variable that holds the common UI (declared in Resources/PlayMakerGlobals).</summary>
	static FsmGameObject UiCommon()
	{
		return FsmVariables.GlobalVariables.FindFsmGameObject("uiCommon");
	}

	/// <summary>
	/// Wraps a value in an FsmVar by its runtime type. Anything other than string, int or Color is
	/// cast to GameObject, so another type throws InvalidCastException.
	/// </summary>
	static FsmVar V(object v)
	{
		if (v is string)
			return new FsmVar { Type = VariableType.String, stringValue = (string)v };
		if (v is int)
			return new FsmVar { Type = VariableType.Int, intValue = (int)v };
		if (v is Color)
			return new FsmVar { Type = VariableType.Color, colorValue = (Color)v };
		return new FsmVar { Type = VariableType.GameObject, gameObjectValue = (GameObject)v };
	}

	/// <summary>
	/// The names and values are split into two arrays with matching indices, which is how the
	/// action pairs each variable with its value.
	/// </summary>
	static FB2CommonUI Common(PlayMakerFSM pm, FB2CommonUI.eMethod method, params (string name, object value)[] vars)
	{
		return Act<FB2CommonUI>(pm, a => { a.method = method; a.valiables = vars.Select(v => (FsmString)v.name).ToArray(); a.setValiables = vars.Select(v => V(v.value)).ToArray(); });
	}

	[Fact]
	public void CommonUiLoadsOnceAndRelaysEachCommand()
	{
		World.Fresh();
		UiCommon().Value = null;
		PlayMakerFSM lobby = Fsm("lobby");
		GameObject next = new GameObject("next");

		// The first call creates the common UI; every later call is expected to reuse the same
		// object.
		Common(lobby, FB2CommonUI.eMethod.ShowLoadingProgress, ("loadingText", "Loading"));
		GameObject ui = UiCommon().Value;
		PlayMakerFSM common = ui.GetComponent<PlayMakerFSM>();
		Common(lobby, FB2CommonUI.eMethod.HideLoadingProgress, ("waitCount", 0));
		Common(lobby, FB2CommonUI.eMethod.ShortMessage, ("message", "Saved"));
		Common(lobby, FB2CommonUI.eMethod.WaitTouch, ("touchObject", next), ("touchEvent", "go"));
		Common(lobby, FB2CommonUI.eMethod.LockInput);
		Common(lobby, FB2CommonUI.eMethod.UnlockInput);
		// Without waitFadeInOut a fade finishes at once.
		Assert.True(Common(lobby, FB2CommonUI.eMethod.FadeIn, ("fadeColor", Color.white)).Finished);

		Assert.Same(ui, UiCommon().Value);
		Assert.Equal("UI_Common", ui.name);
		Assert.Same(ui.GetComponent<UI_Common>(), UI_Common.instance);
		// Each method sends one event, in call order, and the passed variables are set on the
		// common FSM by name.
		Assert.Equal(new[] { "UI / WAIT ON", "UI / WAIT OFF", "UI / MSG", "UI / TOUCH", "UI / LockInput", "UI / UnlockInput", "UI / FADE IN" }, common.Fsm.SentEvents);
		Assert.Equal("Loading", common.FsmVariables.FindFsmString("loadingText").Value);
		Assert.Equal("Saved", common.FsmVariables.FindFsmString("message").Value);
		Assert.Same(next, common.FsmVariables.FindFsmGameObject("touchObject").Value);
		Assert.Equal("go", common.FsmVariables.FindFsmString("touchEvent").Value);
		Assert.Equal(Color.white, common.FsmVariables.FindFsmColor("fadeColor").Value);

		DMDataPrefs.SetString("option/vibration", "true");
		UI_Common.instance.SetVibrate();
		// SetVibrate checks the stored vibration option. The static flag is reset so it does not
		// carry into other tests.
		Assert.True(DeviceVibrate.vibrate);
		DeviceVibrate.vibrate = false;
	}

	[Fact]
	public void FadeWithWaitFinishesWhenTheFadeTweenStops()
	{
		World.Fresh();
		UiCommon().Value = null;
		PlayMakerFSM scene = Fsm("scene");
		// With waitFadeInOut the action stays unfinished after sending the event.
		FB2CommonUI fade = Act<FB2CommonUI>(scene, a => { a.method = FB2CommonUI.eMethod.FadeOut; a.waitFadeInOut = true; });
		PlayMakerFSM common = UiCommon().Value.GetComponent<PlayMakerFSM>();
		Assert.Equal("UI / FADE OUT", common.Fsm.LastEvent);
		Assert.False(fade.Finished);

		// The common UI's FSM (a scene asset, not written) plays its fade on that event.
		GameObject curtain = common.FsmVariables.FindFsmGameObject("fade").Value;
		curtain.GetComponent<TweenAlpha>().PlayForward();
		// After 0.25 s the tween is still playing and the action keeps waiting. After a further
		// 0.3 s the tween has stopped and OnUpdate finishes it.
		Engine.Run(0.25f);
		fade.OnUpdate();
		Assert.False(fade.Finished);
		Engine.Run(0.3f);
		fade.OnUpdate();
		Assert.True(fade.Finished);
		Assert.Equal(1f, curtain.GetComponent<UISprite>().alpha);
	}

	[Fact]
	public void EscapeGoesToTheNewestNotifyOncePerPress()
	{
		World.Fresh();
		UiCommon().Value = null;
		PlayMakerFSM list = Fsm("list", "Panel"), popup = Fsm("popup", "Popup");
		// Each registration passes two values with empty names: a kind ("Panel" or "Popup") and
		// the event to send.
		Common(list, FB2CommonUI.eMethod.BackButtonNotify, ("", "Panel"), ("", "close"));
		Common(popup, FB2CommonUI.eMethod.BackButtonNotify, ("", "Popup"), ("", "back"));

		// One press reaches only the newest registration. That entry is then used up, so the next
		// press reaches the older one.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(new[] { "back" }, popup.Fsm.SentEvents);
		Assert.Empty(list.Fsm.SentEvents);
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(new[] { "close" }, list.Fsm.SentEvents);

		Common(list, FB2CommonUI.eMethod.BackButtonNotify, ("", "Panel"), ("", "close"));
		// BackButtonNotifyRemove drops this FSM's new entry, so the third press sends nothing to
		// either FSM.
		Common(list, FB2CommonUI.eMethod.BackButtonNotifyRemove);
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Single(list.Fsm.SentEvents);
		Assert.Single(popup.Fsm.SentEvents);
	}

	/// <summary>
	/// "none" sends close to the newer FSM and leaves one entry. The next four states hold the
	/// press, so nothing is sent and both entries stay. When the newer object is hidden or
	/// destroyed, the older one gets the event; a destroyed entry is also dropped, leaving none.
	/// </summary>
	[Theory]
	[InlineData("none")]
	[InlineData("block")]
	[InlineData("waitCount")]
	[InlineData("disable")]
	[InlineData("disableObjs")]
	[InlineData("hidden")]
	[InlineData("destroyed")]
	public void EscapeIsHeldOrPassedOnByTheCommonUiState(string state)
	{
		World.Fresh();
		UiCommon().Value = null;
		PlayMakerFSM older = Fsm("older"), newer = Fsm("newer");
		Common(older, FB2CommonUI.eMethod.BackButtonNotify, ("", "FSM"), ("", "close"));
		Common(newer, FB2CommonUI.eMethod.BackButtonNotify, ("", "FSM"), ("", "close"));
		GameObject ui = UiCommon().Value;
		GameObject shade = new GameObject("shade");
		if (state == "block") UIButton.blockWidget = W<UIWidgetContainer>("popup");
		if (state == "waitCount") ui.GetComponent<PlayMakerFSM>().FsmVariables.FindFsmInt("waitCount").Value = 1;
		if (state == "disable") ui.transform.Find("Camera/Anchor_center/Panel/disable").gameObject.SetActive(true);
		if (state == "disableObjs") UI_Common.instance.disableObjs = new[] { shade };
		if (state == "hidden") newer.gameObject.SetActive(false);
		if (state == "destroyed") UnityEngine.Object.Destroy(newer.gameObject);
		// Object.Destroy takes effect at the end of the frame, so a step is needed before the
		// press.
		Engine.Step();

		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		// Reset before the asserts so a failed assert cannot leave a blocking widget for later
		// tests.
		UIButton.blockWidget = null;
		bool held = state != "none" && state != "hidden" && state != "destroyed";
		Assert.Equal(state == "none" ? 1 : 0, newer.Fsm.SentEvents.Count);
		Assert.Equal(state == "hidden" || state == "destroyed" ? 1 : 0, older.Fsm.SentEvents.Count);
		Assert.Equal(held ? 2 : state == "destroyed" ? 0 : 1, UI_Common.instance.notifyObjects.Count);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PopupPlaysItsShowClipAndHidesAfterTheHideClip(bool destroy)
	{
		World.Fresh();
		GameObject go = new GameObject("notice");
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(new AnimationClip(), "UIPop_NoticeShow");
		anim.AddClip(new AnimationClip(), "UIPop_NoticeHide");
		UIPopup_base popup = go.AddComponent<UIPopup_base>();
		popup.show_speed = 2f;
		popup.IsHideDestroy = destroy;
		int called = 0;
		popup.callback = () => called++;
		Engine.Step();
		// The first step plays the show clip at show_speed.
		Assert.True(anim["UIPop_NoticeShow"].enabled);
		Assert.Equal(2f, anim["UIPop_NoticeShow"].speed);

		Engine.Step();
		popup.HideButton();
		Assert.True(anim["UIPop_NoticeHide"].enabled);
		// Three steps after HideButton the callback has run once and been cleared. The object is
		// then destroyed or only deactivated, depending on IsHideDestroy.
		Engine.Step(3);
		Assert.Equal(1, called);
		Assert.Null(popup.callback);
		Assert.Equal(destroy, go == null);
		// Short-circuit: activeSelf is read only when the object was kept.
		Assert.False(!destroy && go.activeSelf);
	}

	/// <summary>
	/// Code 0 is ok. 1 is length, for both one character and eleven. 2 is a character outside what
	/// is allowed: space, hyphen, punctuation, newline, or a lone hyphen. 4 is a banned word found
	/// inside the name regardless of case, as "xBADx" holds "bad".
	/// </summary>
	[Theory]
	[InlineData("Kim", "0", "ok")]
	[InlineData("K", "1", "error")]
	[InlineData("Kimmmmmmmmm", "1", "error")]
	[InlineData("Ki m", "2", "error")]
	[InlineData("Ki-m", "2", "error")]
	[InlineData("Ki!m", "2", "error")]
	[InlineData("Ki\nm", "2", "error")]
	[InlineData("-", "2", "error")]
	[InlineData("xBADx", "4", "error")]
	public void NickNameCheckWritesItsCodeAndEvent(string nick, string code, string ev)
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("nickname");
		NickNameCheck check = pm.gameObject.AddComponent<NickNameCheck>();
		check.inputObj = W<UILabel>("input").gameObject;
		check.inputObj.GetComponent<UILabel>().text = nick;
		check.resultJs = "/DB/nick/result";

		JSONArray ban = (JSONArray)JSONNode.Parse("[\"bad\",\"evil\"]");
		check.CheckName(ban);
		Assert.Equal(code, Tables.rootJson["nick"]["result"].Value);
		Assert.Equal(new[] { ev }, pm.Fsm.SentEvents);

		// The root /JS/ path also works as a target and can be read back with GetStringFromKey.
		check.resultJs = "/JS/";
		check.CheckName(ban);
		Assert.Equal(code, JsonPlaymaker.GetStringFromKey("/JS/", pm.Fsm));
	}

	[Fact]
	public void DiagramMovesEachCornerAlongItsAxis()
	{
		World.Fresh();
		GameObject go = new GameObject("radar");
		go.transform.position = new Vector3(5, 0, 0);
		go.transform.localScale = Vector3.one * 2f;
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { Vector3.right, Vector3.up, Vector3.down, Vector3.left };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		diagram radar = go.AddComponent<diagram>();
		// Compares the expected corners with the mesh's current vertices pair by pair; Zip stops
		// at the shorter array.
		Action<Vector3[]> corners = e => Assert.True(e.Zip(go.GetComponent<MeshFilter>().mesh.vertices, (x, y) => x == y).All(b => b));
		// Before any call, every vertex reads as zero.
		corners(new Vector3[4]);

		radar.SetDiagram(new[] { 1f, 0.5f, 0.25f, 0f });
		corners(new[] { new Vector3(0.5f, 0, 0), Vector3.up, Vector3.zero, new Vector3(-0.25f, 0, 0) });

		radar.SetPitchingRatio((JSONClass)JSONNode.Parse("{\"a\":0.5,\"b\":1,\"c\":0,\"d\":0.5}"));
		corners(new[] { Vector3.right, new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0), Vector3.zero });

		// The skill table gives the skill names that SetPitchingSkill reads from its argument.
		Tables.instance.skillJson = JSONNode.Parse("{\"pitching\":{\"fast\":{},\"curve\":{}}}");
		radar.SetPitchingSkill((JSONClass)JSONNode.Parse("{\"fast\":0.5,\"power\":1,\"curve\":1}"));
		corners(new[] { Vector3.right, new Vector3(0, 0.5f, 0), Vector3.zero, Vector3.zero });
	}

	[Fact]
	public void CardDictionaryLaysOutGroupsAndRowsAndCounts()
	{
		World.Fresh();
		Tables t = Tables.instance;
		// Group "a" has two lines and group "b" has one. In user data, a1 is fully owned and
		// claimed, a2 owns nothing, and b1 is fully owned but unclaimed.
		Tables.rootJson["cardDic"] = JSONNode.Parse("{\"a\":{\"1\":{\"cards\":[\"c1\",\"c2\"],\"bonus\":[100]},\"2\":{\"cards\":[\"c3\"],\"bonus\":[50]}}," +
			"\"b\":{\"1\":{\"cards\":[\"c4\",\"c5\",\"c6\",\"c7\"],\"bonus\":[300]}}}");
		Tables.rootJson["characters"] = JSONNode.Parse("{\"c1\":{\"name\":\"Kim\",\"grade\":2},\"c2\":{\"name\":\"Lee\",\"grade\":1},\"c3\":{\"name\":\"Park\",\"grade\":3}," +
			"\"c4\":{\"name\":\"Choi\",\"grade\":5},\"c5\":{\"name\":\"Jung\",\"grade\":5},\"c6\":{\"name\":\"Kang\",\"grade\":5},\"c7\":{\"name\":\"Cho\",\"grade\":5}}");
		Tables.rootJson["str"]["CardDicGroups"] = JSONNode.Parse("{\"a\":\"Rookies\",\"b\":\"Legends\"}");
		Tables.rootJson["user"]["cardDic"] = JSONNode.Parse("{\"a1\":[\"c1\",\"c2\"],\"a1Complete\":true,\"a2\":[],\"b1\":[\"c4\",\"c5\",\"c6\",\"c7\"]}");

		GameObject partition = new GameObject("partition");
		partition.AddComponent<BoxCollider>().size = new Vector3(1, 50, 1);
		W<UILabel>("name", partition.transform);
		GameObject line = new GameObject("line");
		line.AddComponent<BoxCollider>().size = new Vector3(1, 100, 1);
		line.transform.localPosition = new Vector3(0, -50, 0);
		W<Transform>("clear_tag", line.transform).gameObject.SetActive(false);
		W<Transform>("button_get", line.transform).gameObject.SetActive(false);
		W<UILabel>("reward_label", W<Transform>("reward", line.transform));
		for (int i = 0; i < 4; i++)
		{
			Transform slot = W<Transform>(i.ToString(), line.transform);
			W<UILabel>("name", slot);
			W<Transform>("off", slot);
			Transform stars = W<Transform>("stars", slot);
			for (int s = 0; s < 5; s++)
				W<Transform>(s.ToString(), stars);
		}
		GameObject parent = new GameObject("grid");
		PlayMakerFSM pm = Fsm("cardDic");
		FsmFloat height = new FsmFloat("height");

		Act<FB2_MakeDicObject>(pm, a => { a.partition = partition; a.line = line; a.parent = parent; a.baseOffset = -50; a.lineOffset = -100; a.dicJs = "/DB/cardDic";
			a.storeTotalCardJs = "/JS/total"; a.storeGetCardJs = "/JS/get"; a.storeCompleteJs = "/JS/complete"; a.storeGetCompleteJs = "/JS/claimed"; a.storeLineJs = "/JS/lines"; a.storeTotalHeight = height; });

		// 7 cards, 6 owned, 2 complete lines (a1, b1), 1 claimed (a1) and 3 lines.
		Assert.Equal("7 6 2 1 3", string.Join(" ", new[] { "total", "get", "complete", "claimed", "lines" }.Select(k => JsonPlaymaker.GetStringFromKey("/JS/" + k, pm.Fsm))));
		// 50 + 100 + 100 + 50 + 100 = 400, matching the row positions 0, −50, −150, −250 and −300.
		Assert.Equal(400f, height.Value);
		Assert.False(partition.activeSelf || line.activeSelf);
		Transform[] rows = parent.transform.Cast<Transform>().ToArray();
		Assert.Equal("partition line line partition line", string.Join(" ", rows.Select(r => r.name)));
		Assert.Equal(new[] { 0f, -50f, -150f, -250f, -300f }, rows.Select(r => r.localPosition.y));
		Assert.Equal("Legends", rows[3].Find("name").GetComponent<UILabel>().text);

		Transform a1 = rows[1], a2 = rows[2], b1 = rows[4];
		Assert.Equal("Kim", a1.Find("c1/name").GetComponent<UILabel>().text);
		// A grade-2 card turns on the first two of its five stars.
		Assert.Equal("True True False", string.Join(" ", new[] { "0", "1", "2" }.Select(s => a1.Find("c1/stars/" + s).gameObject.activeSelf)));
		Assert.False(a1.Find("c1/off").gameObject.activeSelf);
		Assert.False(a1.Find("2").gameObject.activeSelf);
		Assert.True(a1.Find("clear_tag").gameObject.activeSelf);
		Assert.Equal("100", a1.Find("reward/reward_label").GetComponent<UILabel>().text);
		Assert.True(a2.Find("c3/off").gameObject.activeSelf);
		Assert.False(a2.Find("button_get").gameObject.activeSelf);
		// A complete line that is not yet claimed shows button_get and keeps clear_tag hidden.
		Assert.True(b1.Find("button_get").gameObject.activeSelf);
		Assert.False(b1.Find("clear_tag").gameObject.activeSelf);
	}
}
