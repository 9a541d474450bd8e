/*
 * Tests the NGUI actions that PlayMaker FSMs run, building each widget tree in code after
 * World.Fresh. The helpers work together: Fsm makes a named FSM object, Act runs an action's
 * Reset, field setup and OnEnter on that FSM, and Own and G wrap objects as action inputs. W
 * builds widgets under a parent, Tween adds a tween that waits to be played, and Js stores JSON
 * under /JS/d for actions to read. FaceTexture swaps in a temporary Resources folder holding
 * Ui/face.png and restores the old path when disposed.
 */
using System;
using System.IO;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class NguiActionTests
{
	internal static PlayMakerFSM Fsm(string name, string fsmName = "FSM")
	{
		// The FSM name lets actions address it by name, as the click test does with "Menu".
		PlayMakerFSM pm = new GameObject(name).AddComponent<PlayMakerFSM>();
		pm.FsmName = fsmName;
		return pm;
	}

	/// <summary>Runs an action's OnEnter as its FSM would, after Reset and the fields the state sets.</summary>
	internal static T Act<T>(PlayMakerFSM pm, Action<T> set) where T : FsmStateAction, new()
	{
		T a = new T();
		a.Fsm = pm.Fsm;
		a.Reset();
		set(a);
		a.OnEnter();
		return a;
	}

	internal static FsmOwnerDefault Own(GameObject go)
	{
		// SpecifyGameObject makes the action work on the given object rather than on the FSM's
		// owner.
		return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = G(go) };
	}

	internal static T W<T>(string name, Component parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
		// Every GameObject already has a Transform, so for that type the existing one is returned
		// instead of adding a component.
		return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
	}

	internal static FsmGameObject G(GameObject go)
	{
		return new FsmGameObject { Value = go };
	}

	/// <summary>A tween waiting to be played.</summary>
	static T Tween<T>(GameObject go) where T : UITweener
	{
		T t = go.AddComponent<T>();
		// Disabled so that nothing moves until an action plays it.
		t.enabled = false;
		return t;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// The tolerance is 1e-3, looser than MatchWorld.Near, to allow for tween and camera
		// arithmetic.
		Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
	}

	static void Js(PlayMakerFSM pm, string json)
	{
		JsonPlaymaker.SetJsonFromKey(pm.Fsm, "/JS/d", JSONNode.Parse(json));
	}

	/// <summary>A Resources folder of the test's own holding the blank art Ui/face.png, until disposed.</summary>
	sealed class FaceTexture : IDisposable
	{
		/// <summary>
		/// The path is captured when the object is built, so Dispose puts back whatever was current
		/// before.
		/// </summary>
		readonly string keep = Engine.resourcesPath;

		public FaceTexture(string dir)
		{
			Engine.resourcesPath = Path.Combine(dir, "res");
			Directory.CreateDirectory(Path.Combine(Engine.resourcesPath, "Ui"));
			// An empty file is enough for the texture to load under the name "face", which the
			// tests check.
			File.WriteAllBytes(Path.Combine(Engine.resourcesPath, "Ui", "face.png"), new byte[0]);
		}

		public void Dispose()
		{
			Engine.resourcesPath = keep;
			// The engine is reset after the path is restored, so nothing loaded from the temporary
			// folder carries over.
			Engine.Reset();
		}
	}

	[Fact]
	public void SerializePutsJsonIntoWidgetsByChildName()
	{
		// World.Fresh returns the directory in which the temporary Resources folder is created.
		using (new FaceTexture(World.Fresh()))
		{
			PlayMakerFSM pm = Fsm("card");
			Transform root = new GameObject("root").transform;
			UILabel name = W<UILabel>("name", root), lv = W<UILabel>("lv", root);
			UISprite icon = W<UISprite>("icon", root);
			UIToggle locked = W<UIToggle>("lock", root);
			GameObject badge = W<Transform>("badge", root).gameObject;
			UIProgressBar exp = W<UIProgressBar>("exp", root);
			UITexture pic = W<UITexture>("pic", root);
			TextMesh mesh = W<TextMesh>("3d", root);
			Transform stars = W<Transform>("stars", root);
			GameObject[] star = { W<Transform>("0", stars).gameObject, W<Transform>("1", stars).gameObject };
			star[1].SetActive(false);
			Js(pm, "{\"name\":\"Kim\",\"lv\":7,\"icon\":\"c001\",\"lock\":true,\"badge\":false,\"exp\":0.25," +
				"\"pic\":\"Assets/Resources/Ui/face.png\",\"3d\":\"Hi\",\"stars\":[false,true],\"other\":\"x\"}");

			// Each child is matched to the JSON key of the same name, and the value goes to
			// whatever widget the child holds. The format for "lv" turns 7 into "Lv.07". "other"
			// has no child, and the test expects it to be passed over.
			Act<NguiSerialize>(pm, a => { a.wiget = G(root.gameObject); a.jsName = "/JS/d"; a.keys = new FsmString[] { "lv" }; a.formatJs = new FsmString[] { "Lv.{0:D2}" }; });

			Assert.Equal("Kim", name.text);
			Assert.Equal("Lv.07", lv.text);
			Assert.Equal("c001", icon.spriteName);
			Assert.True(locked.value);
			Assert.False(badge.activeSelf);
			Assert.Equal(0.25f, exp.value);
			Assert.Equal("face", pic.mainTexture.name);
			Assert.Equal("Hi", mesh.text);
			// The "stars" array of bools sets its children's active state in order, so star 0 is
			// turned off and star 1, which started inactive, is turned on.
			Assert.False(star[0].activeSelf);
			Assert.True(star[1].activeSelf);
		}
	}

	[Fact]
	public void SerializeArrayAndListForms()
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("shop");
		Transform root = new GameObject("root").transform;
		UILabel title = W<UILabel>("title", root);
		UILabel gold = W<UILabel>("gold", W<Transform>("cost", root));
		UILabel plain = W<UILabel>("plain", root);
		Js(pm, "{\"title\":\"Shop\",\"cost\":{\"gold\":500}}");

		// The nested object is followed into the child of the same name, so cost/gold fills the
		// label "gold" under "cost".
		Act<NguiSerializeArray>(pm, a => { a.gameObject = G(root.gameObject); a.jsName = "/JS/d"; });
		Assert.Equal("Shop", title.text);
		Assert.Equal("500", gold.text);

		// Widgets and paths pair up by index. The first widget has no object, so only "plain" is
		// filled, from the second path.
		Act<NguiSerializeList>(pm, a => { a.wigets = new[] { new FsmGameObject(), new FsmGameObject { Value = plain.gameObject } }; a.jsNames = new FsmString[] { "/JS/d/title", "/JS/d/cost/gold" }; });
		Assert.Equal("500", plain.text);
	}

	[Fact]
	public void ClickReachesTheFsmAndEventTheActionSet()
	{
		World.Fresh();
		PlayMakerFSM menu = Fsm("menu", "Menu");
		menu.FsmVariables.GameObjectVariables = new[] { new FsmGameObject("clicked") };
		menu.FsmVariables.BoolVariables = new[] { new FsmBool("on") };
		Transform panel = new GameObject("panel").transform;
		NGuiPlaymakerEvent ok = W<NGuiPlaymakerEvent>("ok", panel);
		UIToggle sound = W<UIToggle>("sound", panel);
		NGuiPlaymakerEvent soundEv = sound.gameObject.AddComponent<NGuiPlaymakerEvent>();
		soundEv.storeValue = "on";
		soundEv.eventChange = "switch";
		// One frame lets the new components start before the action rewires them.
		Engine.Step();

		// Every NGuiPlaymakerEvent under the panel is pointed at the Menu FSM. A plain click sends
		// "tap" and stores the clicked object.
		NguiSetEventTarget set = Act<NguiSetEventTarget>(menu, a => { a.eventObject = G(panel.gameObject); a.targetObject = Own(menu.gameObject); a.targetFsmName = "Menu"; a.storeEventObject = new FsmGameObject("clicked"); a.eventClick = "tap"; a.resetOnExit = true; });
		UICamera.Notify(ok.gameObject, "OnClick", null);
		Assert.Equal("tap", menu.Fsm.LastEvent);
		Assert.Same(ok.gameObject, menu.FsmVariables.FindFsmGameObject("clicked").Value);

		// The toggle sends its own change event and stores its new value in "on", and it is also
		// recorded as the clicked object.
		UICamera.Notify(sound.gameObject, "OnClick", null);
		Assert.Equal("switch", menu.Fsm.LastEvent);
		Assert.True(menu.FsmVariables.FindFsmBool("on").Value);
		Assert.Same(sound.gameObject, menu.FsmVariables.FindFsmGameObject("clicked").Value);

		set.OnExit();
		UICamera.Notify(ok.gameObject, "OnClick", null);
		// With resetOnExit, the exit unhooks the panel, so the last click adds no event and the
		// count stays at 2.
		Assert.Equal(2, menu.Fsm.SentEvents.Count);
	}

	[Fact]
	public void AToggleSendsItsChangeWithTheNewValueOnAClickAndFromCode()
	{
		World.Fresh();
		PlayMakerFSM menu = Fsm("menu");
		menu.FsmVariables.BoolVariables = new[] { new FsmBool("on") };
		NGuiPlaymakerEvent ev = W<NGuiPlaymakerEvent>("sound"), ok = W<NGuiPlaymakerEvent>("ok");
		UIToggle sound = ev.gameObject.AddComponent<UIToggle>();
		ev.targetObject = ok.targetObject = menu.gameObject;
		ev.storeValue = "on";
		ev.eventChange = "switch";
		ev.eventClick = ok.eventClick = "tap";
		Engine.Step();
		UICamera.Notify(sound.gameObject, "OnClick", null);
		Assert.Equal("switch", menu.Fsm.LastEvent);
		Assert.True(menu.FsmVariables.FindFsmBool("on").Value);
		sound.value = false;
		// A value set from code also sends the change event, which is why "switch" appears twice
		// before "tap".
		Assert.False(menu.FsmVariables.FindFsmBool("on").Value);
		UICamera.Notify(ok.gameObject, "OnClick", null);
		Assert.Equal(new[] { "switch", "switch", "tap" }, menu.Fsm.SentEvents);
	}

	[Fact]
	public void HandingBackAClickWithNoTargetThrowsNothing()
	{
		World.Fresh();
		PlayMakerFSM tutorial = Fsm("tutorial");
		NGuiPlaymakerEvent buy = W<NGuiPlaymakerEvent>("buy");
		// With an empty storeObject and nothing else aimed at buy, the exit has no held target to
		// hand back; the test expects no exception and targetObject still null.
		NguiSetEventIntercept hold = Act<NguiSetEventIntercept>(tutorial, a => { a.targetObject = G(buy.gameObject); a.storeObject = string.Empty; a.nguiEvent = new FsmEvent("next"); a.sendTargetEvent = true; });
		hold.OnExit();
		Assert.Null(buy.targetObject);
		NguiSetEventIntercept none = Act<NguiSetEventIntercept>(tutorial, a => { a.targetObject = G(new GameObject("label")); a.nguiEvent = new FsmEvent("next"); });
		// An object without an event component leaves nothing to intercept, so the action finishes
		// at once and its exit must also pass quietly.
		Assert.True(none.Finished); // no event component
		none.OnExit();
	}

	[Fact]
	public void InterceptHoldsTheClickAndBlockStopsOthers()
	{
		World.Fresh();
		PlayMakerFSM shop = Fsm("shop"), tutorial = Fsm("tutorial");
		NGuiPlaymakerEvent buy = W<NGuiPlaymakerEvent>("buy");
		buy.targetObject = shop.gameObject;
		buy.eventClick = "buy";

		// The held click goes to the tutorial as "next" while the shop hears nothing. Because
		// sendTargetEvent is set, the exit then delivers "buy" to the shop.
		NguiSetEventIntercept hold = Act<NguiSetEventIntercept>(tutorial, a => { a.targetObject = G(buy.gameObject); a.storeObject = string.Empty; a.nguiEvent = new FsmEvent("next"); a.sendTargetEvent = true; });
		UICamera.Notify(buy.gameObject, "OnClick", null);
		Assert.Equal("next", tutorial.Fsm.LastEvent);
		Assert.Empty(shop.Fsm.SentEvents);
		hold.OnExit();
		Assert.Equal("buy", shop.Fsm.LastEvent);

		UIWidgetContainer popup = W<UIWidgetContainer>("popup");
		NGuiPlaymakerEvent close = W<NGuiPlaymakerEvent>("close", popup);
		close.targetObject = tutorial.gameObject;
		close.eventClick = "close";
		// While the block is on, only widgets under the popup respond: the buy click is dropped
		// and close reaches the tutorial.
		NguiSetEventBlock block = Act<NguiSetEventBlock>(tutorial, a => a.targetObject = Own(popup.gameObject));
		UICamera.Notify(buy.gameObject, "OnClick", null);
		UICamera.Notify(close.gameObject, "OnClick", null);
		Assert.Equal(new[] { "buy" }, shop.Fsm.SentEvents);
		Assert.Equal("close", tutorial.Fsm.LastEvent);
		block.OnExit();
		// The exit clears the block, so the next buy click reaches the shop and brings its events
		// to 2.
		Assert.Null(UIButton.blockWidget);
		UICamera.Notify(buy.gameObject, "OnClick", null);
		Assert.Equal(2, shop.Fsm.SentEvents.Count);
	}

	[Fact]
	public void ATweenRunsOnRealTimeInSlowMotion()
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("screen");
		GameObject btn = new GameObject("btn");
		TweenPosition move = Tween<TweenPosition>(btn);
		move.to = new Vector3(10, 0, 0);
		move.duration = 0.5f;
		// With game time at a quarter of real time, the 0.5 s tween is still expected at its end
		// after this run, and the play action then sends "moved".
		Time.timeScale = 0.25f;
		NguiTweenPlay play = Act<NguiTweenPlay>(pm, a => { a.gameObject = Own(btn); a.behaviour = "TweenPosition"; a.waitFinishEvent = new FsmEvent("moved"); });
		Engine.Run(0.5f, 0.125f);
		play.OnUpdate();
		Near(move.to, btn.transform.localPosition);
		Assert.Equal("moved", pm.Fsm.LastEvent);
	}

	[Fact]
	public void TweensSetByActionsReachToAndSendTheirFinishEvent()
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("screen");
		GameObject btn = new GameObject("btn");
		TweenPosition move = Tween<TweenPosition>(btn);
		TweenRotation turn = Tween<TweenRotation>(btn);
		// Add sets to as from plus to, so the position goes from 2 to 12 and the rotation to
		// (0,90,0) + (0,45,0) = (0,135,0).
		Act<NguiSetTweenPosition>(pm, a => { a.tweenTarget = Own(btn); a.tweenGroup = 0; a.from = new Vector3(2, 0, 0); a.to = new Vector3(10, 0, 0); a.operation = NguiSetTweenPosition.Operation.Add; });
		Act<NguiSetTweenRotation>(pm, a => { a.tweenTarget = Own(btn); a.tweenGroup = 0; a.from = new Vector3(0, 90, 0); a.to = new Vector3(0, 45, 0); a.operation = NguiSetTweenRotation.Operation.Add; });
		// The duration names TweenPosition and so leaves the rotation at 1 s. The delay names no
		// behaviour and is expected on the rotation as well.
		Act<NguiSetTweenDuration>(pm, a => { a.gameObject = Own(btn); a.behaviour = "TweenPosition"; a.duration = 0.5f; });
		Act<NguiSetTweenDelay>(pm, a => { a.gameObject = Own(btn); a.delay = 0.25f; });
		Assert.Equal(new Vector3(0, 135, 0), turn.to);
		Assert.Equal(1f, turn.duration);
		Assert.Equal(0.25f, turn.delay);

		NguiTweenPlay play = Act<NguiTweenPlay>(pm, a => { a.gameObject = Own(btn); a.behaviour = "TweenPosition"; a.waitFinish = true; a.waitFinishEvent = new FsmEvent("moved"); });
		Engine.Run(0.2f);
		play.OnUpdate();
		// At 0.2 s the 0.25 s delay has not yet passed, so the position is still at from.
		Near(new Vector3(2, 0, 0), btn.transform.localPosition);
		Engine.Run(0.6f);
		play.OnUpdate();
		// By 0.8 s both the delay and the 0.5 s run are over: the tween is disabled, and
		// waitFinish lets the action send "moved" and finish.
		Near(new Vector3(12, 0, 0), btn.transform.localPosition);
		Assert.False(move.enabled);
		Assert.Equal("moved", pm.Fsm.LastEvent);
		Assert.True(play.Finished);

		GameObject rig = new GameObject("rig");
		TweenTransformCamera cam = Tween<TweenTransformCamera>(W<Camera>("cam", rig.transform).gameObject);
		TweenTransform follow = Tween<TweenTransform>(W<Transform>("ui", rig.transform).gameObject);
		Transform start = new GameObject("start").transform, end = new GameObject("end").transform;
		end.position = new Vector3(0, 10, -5);
		end.rotation = Quaternion.Euler(30, 0, 0);
		// With includeChildren, the tweens on the rig's children take from and to, so the UI
		// child's tween now targets end.
		Act<NguiSetTweenTransforms>(pm, a => { a.tweenTarget = Own(rig); a.tweenGroup = 0; a.includeChildren = true; a.from = G(start.gameObject); a.to = G(end.gameObject); });
		Assert.Same(end, follow.to);
		Act<NguiTweenPlay>(pm, a => { a.gameObject = Own(cam.gameObject); a.behaviour = "TweenTransformCamera"; });
		// After 1.1 s the camera tween is expected at end in both position and rotation.
		Engine.Run(1.1f);
		Near(end.position, cam.transform.position);
		Near(end.rotation.eulerAngles, cam.transform.rotation.eulerAngles);
	}

	[Theory]
	[InlineData(typeof(TweenProgress))]
	[InlineData(typeof(TweenSpritFillAmount))]
	[InlineData(typeof(TweenAlpha))]
	public void TweenPlayExTakesFromToDurationAndDelayFromJson(Type type)
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("result");
		UISprite sprite = W<UISprite>("bar");
		UIProgressBar bar = sprite.gameObject.AddComponent<UIProgressBar>();
		// Picks the property that each tween type drives: the bar's value, the sprite's alpha or
		// its fill.
		Func<float> value = type == typeof(TweenProgress) ? () => bar.value : type == typeof(TweenAlpha) ? () => sprite.alpha : () => sprite.fillAmount;
		GameObject go = sprite.gameObject;
		(type == typeof(TweenProgress) ? go.AddComponent<TweenProgress>() : type == typeof(TweenAlpha) ? go.AddComponent<TweenAlpha>() : (UITweener)go.AddComponent<TweenSpritFillAmount>()).enabled = false;
		// The delay is a JSON string while the other values are numbers, so both forms must read
		// as floats.
		Js(pm, "{\"from\":0.2,\"to\":0.8,\"time\":1,\"delay\":\"0.5\"}");

		Act<NguiTweenPlayEx>(pm, a => { a.gameObject = Own(sprite.gameObject); a.behaviour = type.Name; a.fromJs = "/JS/d/from"; a.toJs = "/JS/d/to"; a.durationJs = "/JS/d/time"; a.setTweenDelay = "/JS/d/delay"; a.endEvent = "filled"; });
		Engine.Run(0.4f);
		// At 0.4 s the 0.5 s delay is still running, so the value sits at from.
		Assert.Equal(0.2f, value(), 3);
		Engine.Run(1.2f);
		Assert.Equal(0.8f, value(), 3);
		// The end event is expected exactly once.
		Assert.Equal(new[] { "filled" }, pm.Fsm.SentEvents);
	}

	[Fact]
	public void SlidersSwitchFillsEachSliderInTurnAndTweenValueReadsIt()
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("power");
		TweenValue tv = Tween<TweenValue>(new GameObject("value"));
		tv.to = 0;
		UISlider[] sliders = { W<UISlider>("s0"), W<UISlider>("s1"), W<UISlider>("s2") };
		GameObject[] max = { new GameObject("m0"), new GameObject("m1"), new GameObject("m2") };
		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/to", "2.5");

		// Each slider holds one unit, so 2.5 fills the first two and half of the third. The max
		// widgets light up only for the full ones, and "full" is sent at the end.
		Act<NguiSlidersSwitch>(pm, a => { a.value = tv; a.jsTo = "/JS/to"; a.sliders = Array.ConvertAll(sliders, s => new FsmGameObject { Value = s.gameObject }); a.maxWidget = Array.ConvertAll(max, m => new FsmGameObject { Value = m }); a.finishEvent = new FsmEvent("full"); });
		Engine.Run(1.1f);
		Assert.Equal(new[] { 1f, 1f, 0.5f }, Array.ConvertAll(sliders, s => (float)Math.Round(s.value, 3)));
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(max, m => m.activeSelf));
		Assert.Equal("full", pm.Fsm.LastEvent);

		FsmFloat store = new FsmFloat("v");
		Act<NguiTweenValue>(pm, a => { a.twValue = tv; a.storeJs = "/JS/v"; a.store = store; });
		// NguiTweenValue reads the tween's final value, 2.5, into both the float variable and the
		// JSON key.
		Assert.Equal(2.5f, store.Value);
		Assert.Equal(2.5f, DMData.toFloat(JsonPlaymaker.GetStringFromKey("/JS/v", pm.Fsm)));
	}

	[Fact]
	public void BarsScrollBarsAndExpSliders()
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("status");
		UIProgressBar bar = W<UIProgressBar>("bar");
		UILabel label = W<UILabel>("label");
		FsmFloat read = new FsmFloat("read");
		Act<NguiProgressSetValue>(pm, a => { a.gameObject = Own(bar.gameObject); a.value = 0.4f; });
		Act<NguiProgressGetValue>(pm, a => { a.gameObject = Own(bar.gameObject); a.value = read; });
		Assert.Equal(0.4f, read.Value);

		Act<NguiSlidersFromExp>(pm, a => { a.progress = bar; a.label = label; a.expJs = "30"; a.maxJs = "120"; });
		// 30 of 120 shows as "30 / 120" and sets the bar to 30 / 120 = 0.25.
		Assert.Equal("30 / 120", label.text);
		Assert.Equal(0.25f, bar.value);

		UIScrollView view = W<UIScrollView>("view");
		view.horizontalScrollBar = W<UIScrollBar>("h");
		view.verticalScrollBar = W<UIScrollBar>("v");
		Act<NguiScrollViewPosition>(pm, a => { a.gameObject = Own(view.gameObject); a.horizontalValue = 0.3f; a.verticalValue = 0.7f; });
		FsmFloat h = new FsmFloat("h"), v = new FsmFloat("v");
		Act<NguiScrollViewPositionGet>(pm, a => { a.gameObject = Own(view.gameObject); a.horizontalValue = h; a.verticalValue = v; });
		Assert.Equal(new[] { 0.3f, 0.7f }, new[] { h.Value, v.Value });

		view.verticalScrollBar.value = 0f;
		Engine.Step(1, 0.1f);
		// With everyFrame the bar is expected to move toward 0.5 over time rather than jump: after
		// five frames of 0.1 s it reads 0.3.
		NguiScrollBarPosition scroll = Act<NguiScrollBarPosition>(pm, a => { a.gameObject = Own(view.verticalScrollBar.gameObject); a.setValue = 0.5f; a.everyFrame = true; });
		for (int i = 0; i < 5; i++)
		{
			Engine.Step(1, 0.1f);
			scroll.OnUpdate();
		}
		Assert.Equal(0.3f, view.verticalScrollBar.value, 3);
		// Without everyFrame the value is set at once.
		Act<NguiScrollBarPosition>(pm, a => { a.gameObject = Own(view.verticalScrollBar.gameObject); a.setValue = 0.8f; });
		Assert.Equal(0.8f, view.verticalScrollBar.value, 3);
	}

	/// <summary>Exp table: level 1 at 100, level 2 at 250, top level 3 at 500.</summary>
	[Theory]
	[InlineData(50, 175, "lvUp finish", 0.5f)]
	[InlineData(50, 75, "finish", 0.75f)]
	[InlineData(125, 125, "finish", 0.166f)]
	[InlineData(600, 700, "finish", 1f)]
	public void SlidersFromTableRunsTheBarAcrossLevels(int from, int to, string events, float end)
	{
		World.Fresh();
		PlayMakerFSM pm = Fsm("result");
		UIProgressBar bar = W<UIProgressBar>("exp");
		bar.gameObject.AddComponent<TweenProgress>().enabled = false;
		JsonPlaymaker.SetJsonFromKey(pm.Fsm, "/JS/table", JSONNode.Parse("{\"0\":100,\"1\":250,\"2\":500}"));

		Act<NguiSlidersFromTable>(pm, a => { a.progress = bar; a.fromJs = from.ToString(); a.toJs = to.ToString(); a.tableJs = "/JS/table"; a.lvUpEvent = new FsmEvent("lvUp"); a.finishEvent = new FsmEvent("finish"); });
		Engine.Run(0.6f);
		// "lvUp" must already have been sent at 0.6 s in the crossing case, and never in the
		// others.
		Assert.Equal(from == 50 && to == 175, pm.Fsm.SentEvents.Contains("lvUp"));
		Engine.Run(1.6f);
		Assert.Equal(events, string.Join(" ", pm.Fsm.SentEvents));
		Assert.Equal(end, bar.value, 2);
	}

	[Fact]
	public void SpriteTextureWidgetAndSoundActions()
	{
		using FaceTexture res = new FaceTexture(World.Fresh());
		PlayMakerFSM pm = Fsm("card");
		UISprite sprite = W<UISprite>("icon");
		UITexture tex = W<UITexture>("photo");
		UIWidgetContainer button = W<UIWidgetContainer>("button");
		sprite.fillAmount = 0.6f;
		FsmString name = new FsmString("name");
		FsmFloat fill = new FsmFloat("fill");

		Act<NguiSpriteSetSpriteName>(pm, a => { a.gameObject = Own(sprite.gameObject); a.spriteName = "star"; });
		Act<NguiSpriteGetSpriteName>(pm, a => { a.gameObject = Own(sprite.gameObject); a.store = name; });
		Act<NguiSpriteGetFillMount>(pm, a => { a.gameObject = Own(sprite.gameObject); a.storeJs = "/JS/fill"; a.store = fill; });
		Act<NguiSpriteSetColor>(pm, a => { a.gameObject = Own(sprite.gameObject); a.color = Color.green; });
		Act<NguiTextureSetColor>(pm, a => { a.gameObject = Own(tex.gameObject); a.color = new Color(0, 0, 1, 1); });
		Act<NguiWidgetSetEnable>(pm, a => { a.wiget = G(sprite.gameObject); a.jsValue = "false"; });
		Act<NguiWidgetSetEnable>(pm, a => { a.wiget = G(button.gameObject); a.jsValue = "no"; });
		Act<NguiSoundSetVolume>(pm, a => a.volume = 0.3f);

		Assert.Equal("star", name.Value);
		Assert.Equal(0.6f, fill.Value);
		// The fill is also written into the JSON as the string "0.6".
		Assert.Equal("0.6", JsonPlaymaker.GetStringFromKey("/JS/fill", pm.Fsm));
		Assert.Equal(Color.green, sprite.color);
		Assert.Equal(new Color(0, 0, 1, 1), tex.color);
		Assert.False(sprite.enabled);
		// Both "false" and "no" are expected to read as false and disable the widget.
		Assert.False(button.enabled);
		Assert.Equal(0.3f, NGUITools.soundVolume);
		// The global volume is set back so later tests start at full volume.
		NGUITools.soundVolume = 1f;

		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/photo", "Assets/Resources/Ui/face.png");
		Act<NguiTextureSetTexture>(pm, a => { a.gameObject = Own(tex.gameObject); a.jsName = "/JS/photo"; });
		Assert.Equal("face", tex.mainTexture.name);
	}

	[Fact]
	public void ScreenRectAndSpawnPositionGoThroughTheCameras()
	{
		World.Fresh();
		Screen.width = 1280;
		Screen.height = 720;
		PlayMakerFSM pm = Fsm("hud");
		Transform uiRoot = new GameObject("UI Root").transform;
		uiRoot.localScale = Vector3.one / 360f;
		Camera uiCam = W<Camera>("Camera", uiRoot);
		uiCam.orthographic = true;
		uiCam.orthographicSize = 1f;
		UICamera ui = uiCam.gameObject.AddComponent<UICamera>();
		UIWidget box = W<UIWidget>("box", uiRoot);
		box.width = 360;
		box.height = 180;
		FsmRect rect = new FsmRect("rect");

		Act<NguiWidgetGetScreenRect>(pm, a => { a.uiCamera = ui; a.wiget = G(box.gameObject); a.rect = rect; });
		// At 720 px with an orthographic size of 1, the screen is 2 world units tall, and a root
		// scale of 1/360 makes one unit 360 px. The centred 360×180 box therefore starts at
		// 640−180 = 460 and 360−90 = 270.
		Assert.Equal(new[] { 460f, 270f, 360f, 180f }, new[] { rect.Value.x, rect.Value.y, rect.Value.width, rect.Value.height }.Round());

		Transform world = new GameObject("World").transform;
		W<Camera>("Main", world).fieldOfView = 90f;
		Transform player = W<Transform>("player", world);
		player.position = new Vector3(0, 5, 10);
		Act<NguiSetSpawnPosition>(pm, a => { a.targetObject = G(box.gameObject); a.spawnObject = G(player.gameObject); });
		// At a 90° field of view the half-height at depth 10 is 10, so y 5 lies halfway from the
		// centre to the top. The UI camera, with an orthographic size of 1, places that at y 0.5.
		Near(new Vector3(0, 0.5f, 0), box.transform.position);
	}
}

static class TestMath
{
	public static float[] Round(this float[] v)
	{
		// Rounds to two decimals to absorb the float error of the camera maths.
		return Array.ConvertAll(v, x => (float)Math.Round(x, 2));
	}
}
