/*
 * Exercises the PlayMaker actions that reach other FSMs, components and scene objects, over a
 * small hierarchy built in the constructor: target holds child and other, and grand sits under
 * child. Each test configures one action through the inherited Run helper, then checks the FSM
 * variables, receiver fields, active flags, collider state or JSON nodes it changed. JsReceiver
 * records what message-style calls deliver, so the message test can compare node identity with
 * Assert.Same. Paths such as /DB/user/nickname and /DB/user/gold read data supplied by
 * TablesWorld.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>A component a message reaches.</summary>
public class JsReceiver : MonoBehaviour
{
	/// <summary>
	/// Keeps the exact node passed to Take, because the tests compare it by reference rather than
	/// by value.
	/// </summary>
	public JSONNode got;
	/// <summary>
	/// Counts Ping calls; the find-by-name test relies on a name with no match leaving it
	/// unchanged.
	/// </summary>
	public int pings;

	/// <summary>
	/// Private, and reached only by name through SendMessage, BroadcastMessage or
	/// SendMessageUpwards, which Unity resolves without regard to access.
	/// </summary>
	void Take(JSONNode node)
	{
		got = node;
	}

	void Ping()
	{
		pings++;
	}
}

public class FsmPlumbingTests : TablesWorld
{
	GameObject target, child, other;
	/// <summary>
	/// first has no FsmName, and the tests expect it to be the FSM chosen when an action names
	/// none; ui is named "UI".
	/// </summary>
	PlayMakerFSM first, ui;

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from this hierarchy. grand
	/// can be reached only through child, which makes JsFindChild's path and hardFind modes give
	/// different results.
	/// </summary>
	public FsmPlumbingTests()
	{
		target = new GameObject("target");
		child = new GameObject("child");
		child.transform.parent = target.transform;
		other = new GameObject("other");
		other.transform.parent = target.transform;
		new GameObject("grand").transform.parent = child.transform;
		first = target.AddComponent<PlayMakerFSM>();
		ui = target.AddComponent<PlayMakerFSM>();
		ui.FsmName = "UI";
		// These three names are the ones ActiveFsm assigns through its valiables list.
		ui.FsmVariables.StringVariables = new[] { new FsmString("name") };
		ui.FsmVariables.IntVariables = new[] { new FsmInt("n") };
		ui.FsmVariables.GameObjectVariables = new[] { new FsmGameObject("go") };
	}

	static FsmOwnerDefault Of(GameObject go)
	{
		// SpecifyGameObject makes the action act on the given object instead of its owner;
		// Of(null) is used to check that a missing target leaves the action unfinished.
		return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = Go(go) };
	}

	static FsmGameObject Go(GameObject go)
	{
		return new FsmGameObject { Value = go };
	}

	static FsmVar[] Vars(string s, int n, GameObject go)
	{
		// Values follow the same order as Strs("name", "n", "go") and are paired with those names
		// by index. The string is a JSON path, and the test expects it to be looked up rather than
		// copied.
		return new[] { new FsmVar { Type = VariableType.String, stringValue = s }, new FsmVar { Type = VariableType.Int, intValue = n }, new FsmVar { Type = VariableType.GameObject, gameObjectValue = go } };
	}

	[Fact]
	public void TheTargetFsmGetsItsVariablesAndEvent()
	{
		// Deactivated first so the effect of setActive = true can be seen.
		target.SetActive(false);
		Run<ActiveFsm>(a => { a.gameObject = Of(target); a.fsmName = "UI"; a.setActive = true; a.enable = false; a.valiables = Strs("name", "n", "go"); a.setValiables = Vars("/DB/user/nickname", 3, child); a.sendEvent = "open"; });
		Assert.True(target.activeSelf);
		Assert.Equal("Slugger", ui.FsmVariables.GetFsmString("name").Value);
		Assert.Equal(3, ui.FsmVariables.FindFsmInt("n").Value);
		Assert.Same(child, ui.FsmVariables.GetFsmGameObject("go").Value);
		Assert.False(ui.enabled);
		Assert.Equal("open", ui.Fsm.LastEvent);
		// enable set to UseVariable with no variable, and no fsmName: first gets the event and
		// stays enabled.
		Run<ActiveFsm>(a => { a.gameObject = Of(target); a.enable = new FsmBool { UseVariable = true }; a.sendEvent = "go"; });
		Assert.Equal("go", first.Fsm.LastEvent);
		Assert.True(first.enabled);
		// An fsmName that matches no FSM: neither LastEvent changes.
		Run<ActiveFsm>(a => { a.gameObject = Of(target); a.fsmName = "none"; a.sendEvent = "lost"; });
		Assert.Equal("open go", ui.Fsm.LastEvent + " " + first.Fsm.LastEvent);

		Set("/JS/who", "Ace");
		// The object is found by the name "target"; ui, disabled by the first run, is expected to
		// be enabled again.
		Run<ActiveFsmFindScene>(a => { a.eventTarget = "target"; a.fsmName = "UI"; a.valiables = Strs("name"); a.setValiables = Vars("/JS/who", 0, null); a.sendEvent = "shown"; });
		Assert.Equal("Ace", ui.FsmVariables.GetFsmString("name").Value);
		Assert.True(ui.enabled);
		Assert.Equal("shown", ui.Fsm.LastEvent);
		// Without eventTarget, the event goes to the FSM running the action.
		Run<ActiveFsmFindScene>(a => a.sendEvent = "self");
		Assert.Equal("self", Sent);

		Run<JsSetFsmString>(a => { a.gameObject = Of(target); a.fsmName = "UI"; a.variableName = "name"; a.jsSetValue = "/DB/user/gold"; });
		Assert.Equal("1000", ui.FsmVariables.GetFsmString("name").Value);
	}

	[Fact]
	public void MessagesCarryTheJsonNode()
	{
		JsReceiver onTarget = target.AddComponent<JsReceiver>();
		JsReceiver onChild = child.AddComponent<JsReceiver>();
		// Assert.Same shows the node itself is delivered; /JS/msg was never written, so the node
		// has no children.
		Run<JsSendMessage>(a => { a.gameObject = Of(target); a.jsFunctionCall = "Take"; a.jsValue = "/JS/msg"; });
		Assert.Same(J("/JS/msg"), onTarget.got);
		Assert.Equal(0, onTarget.got.Count);
		// BroadcastMessage reaches target and child, and both receive the same instance.
		Run<JsSendMessage>(a => { a.gameObject = Of(target); a.delivery = JsSendMessage.MessageType.BroadcastMessage; a.jsFunctionCall = "Take"; a.jsValue = "/DB/user/bats/0"; });
		Assert.Same(db.GetData("user/bats/0"), onChild.got);
		Assert.Same(onChild.got, onTarget.got);
		// SendMessageUpwards from child reaches target, replacing what it held.
		Run<JsSendMessage>(a => { a.gameObject = Of(child); a.delivery = JsSendMessage.MessageType.SendMessageUpwards; a.jsFunctionCall = "Take"; a.jsValue = "/DB/user"; });
		Assert.Same(db.GetData("user"), onTarget.got);

		Run<JsSendMessageFindScene>(a => { a.gameObject = "target"; a.functionCall = "Ping"; });
		Run<JsSendMessageFindScene>(a => { a.gameObject = "nobody"; a.functionCall = "Ping"; });
		Assert.Equal(1, onTarget.pings);
		Run<JsSendMessageFindScene>(a => { a.gameObject = "child"; a.functionCall = "Take"; a.jsValue = "/DB/user/catchers"; });
		Assert.Same(db.GetData("user/catchers"), onChild.got);
	}

	[Fact]
	public void ObjectsAreSwitchedFoundNamedAndPlaced()
	{
		Set("/JS/on", "false");
		// /JS/on holds "false", so everything is deactivated, children included because recursive
		// is set; resetOnExit restores all three on OnExit.
		JsActivateGameObject act = Run<JsActivateGameObject>(a => { a.gameObject = Of(target); a.jsActivate = "/JS/on"; a.recursive = true; a.resetOnExit = true; });
		Assert.False(target.activeSelf || child.activeSelf || other.activeSelf);
		act.OnExit();
		Assert.True(target.activeSelf && child.activeSelf && other.activeSelf);
		// The literal "yes" is expected to deactivate other, which OnExit had just reactivated.
		Run<JsActivateGameObject>(a => { a.gameObject = Of(other); a.jsActivate = "yes"; });
		Assert.False(other.activeSelf);

		BoxCollider box = child.AddComponent<BoxCollider>();
		Run<JsColliderSetEnable>(a => { a.collider = Go(child); a.jsValue = "/JS/on"; });
		Assert.False(box.enabled);
		Run<JsColliderSetEnable>(a => { a.collider = Go(child); a.jsValue = "True"; });
		Assert.True(box.enabled);

		FsmGameObject found = new FsmGameObject("found");
		Set("/JS/path", "child/grand");
		// A slash path finds grand through child; a bare "grand" fails without hardFind because
		// grand is not a direct child.
		Run<JsFindChild>(a => { a.gameObject = Of(target); a.childNameJs = "/JS/path"; a.storeResult = found; });
		Assert.Equal("grand", found.Value.name);
		Run<JsFindChild>(a => { a.gameObject = Of(target); a.childNameJs = "grand"; a.storeResult = found; });
		Assert.Null(found.Value);
		Run<JsFindChild>(a => { a.gameObject = Of(target); a.childNameJs = "grand"; a.hardFind = true; a.storeResult = found; });
		Assert.Equal("grand", found.Value.name);

		Put("/JS/keys", """{"child":"1","other":"2"}""");
		// The key names child and other match target's children, giving "same"; grand is not a
		// direct child, and a missing node also gives "differ".
		Run<JsCompareObjectChildren>(a => { a.jsParent = "/JS/keys"; a.goParent = Go(target); a.equal = E("same"); a.notEqual = E("differ"); });
		Assert.Equal("same", Sent);
		Put("/JS/keys", """{"child":"1","grand":"2"}""");
		Run<JsCompareObjectChildren>(a => { a.jsParent = "/JS/keys"; a.goParent = Go(target); a.equal = E("same"); a.notEqual = E("differ"); });
		Assert.Equal("differ", Sent);
		Run<JsCompareObjectChildren>(a => { a.jsParent = "/JS/none"; a.goParent = Go(target); a.equal = E("same"); a.notEqual = E("differ"); });
		Assert.Equal("differ", Sent);

		// other is inactive since the run above, so only child is listed by default; with
		// includeActiveObject false both are listed.
		Run<JsGetObjectChildNames>(a => { a.gameObject = Go(target); a.storeJs = "/JS/names"; });
		Assert.Equal("""["child"]""", J("/JS/names").ToString());
		Run<JsGetObjectChildNames>(a => { a.gameObject = Go(target); a.includeActiveObject = false; a.storeJs = "/JS/names"; });
		Assert.Equal("""["child","other"]""", J("/JS/names").ToString());
		Run<JsSetObjectName>(a => { a.gameObject = Go(other); a.storeJs = "/DB/user/nickname"; });
		Run<JsGetObjectName>(a => { a.gameObject = Go(other); a.storeJs = "/JS/name"; });
		Assert.Equal("Slugger", S("/JS/name"));

		target.transform.position = new Vector3(1, 2, 3);
		child.transform.localPosition = new Vector3(0, 1, 0);
		// World position is target (1,2,3) plus child's local (0,1,0), giving (1,3,3) as a string
		// array; Space.Self gives the local value.
		Run<JsGetPosition>(a => { a.gameObject = Of(child); a.storeJs = "/JS/pos"; });
		Assert.Equal("""["1","3","3"]""", J("/JS/pos").ToString());
		Run<JsGetPosition>(a => { a.gameObject = Of(child); a.space = Space.Self; a.storeJs = "/JS/pos"; });
		Assert.Equal("""["0","1","0"]""", J("/JS/pos").ToString());
		Assert.False(Run<JsGetPosition>(a => a.gameObject = Of(null)).Finished);

		Put("/JS/v", """["3","4","0"]""");
		FsmVector3 v3 = new FsmVector3("v");
		Run<JsGetVector3>(a => { a.jsValue = "/JS/v"; a.storeJs = "/JS/copy"; a.store = v3; });
		Assert.Equal(new Vector3(3, 4, 0), v3.Value);
		// storeJs receives the same node instance, not a copy.
		Assert.Same(J("/JS/v"), J("/JS/copy"));
		Assert.False(Run<JsGetVector3>(a => a.jsValue = "/DB/none").Finished);
		FsmFloat length = new FsmFloat("l");
		// Length of (3,4,0) is 5, written both as the string "5" and as the float.
		Run<JsGetVectorLength>(a => { a.jsValue = "/JS/v"; a.storeJs = "/JS/len"; a.storeObject = Of(target); a.store = length; });
		Assert.Equal("5", S("/JS/len"));
		Assert.Equal(5f, length.Value);
	}
}
