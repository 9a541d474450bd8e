/*
 * Tests the JSON-backed PlayMaker actions: getters, setters, string formatting, arithmetic,
 * comparisons, arrays, sorting, deletion, merging and time text. Each test writes input with Set
 * or Put, runs one action through Run, then reads results with S, J, Keys or Sent, the last event
 * raised. Arguments written as /JS/ or /DB/ paths are looked up, and other strings act as
 * literals. Stored numbers and bools come back as text such as "12" or "True", so expected values
 * are written as strings.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class JsonActionTests : TablesWorld
{
	static FsmVar Var(VariableType type, string s = null, int i = 0, Vector3 v = default(Vector3))
	{
		// Only the field matching type is meant to be read; the others keep their defaults.
		return new FsmVar { Type = type, stringValue = s, intValue = i, vector3Value = v };
	}

	[Fact]
	public void GettersCopyValuesAndNodes()
	{
		// The fixture covers each scalar kind, an empty string, an array and an object of three
		// bool strings used for key, index and true-count checks.
		Put("/JS/v", """{"s":"text","i":"12","f":"2.5","b":"yes","e":"","no":"false","arr":["x","y"],"obj":{"k0":"true","k1":"false","k2":"true"}}""");
		FsmString str = new FsmString("s");
		Run<JsGetString>(a => { a.jsValue = "/JS/v/s"; a.storeJs = "/JS/o"; a.store = str; });
		Assert.Equal("text", S("/JS/o"));
		Assert.Equal("text", str.Value);
		Run<JsGetInt>(a => { a.jsValue = "/JS/v/i"; a.storeJs = "/JS/o"; });
		Assert.Equal("12", S("/JS/o"));
		// "2.5" read as an int gives "0", not a truncated 2.
		Run<JsGetInt>(a => { a.jsValue = "/JS/v/f"; a.storeJs = "/JS/o"; });
		Assert.Equal("0", S("/JS/o"));
		Run<JsGetFloat>(a => { a.jsValue = "/JS/v/f"; a.storeJs = "/JS/o"; a.store = new FsmFloat(); });
		Assert.Equal("2.5", S("/JS/o"));
		// "yes" reads as True here; the empty string and "false" read as False.
		foreach (string b in new[] { "b", "e", "no" })
		{
			Run<JsGetBool>(a => { a.jsValue = "/JS/v/" + b; a.storeJs = "/JS/o/" + b; });
		}
		Assert.Equal("True False False", S("/JS/o/b") + " " + S("/JS/o/e") + " " + S("/JS/o/no"));
		// With index 1 the array element "y" is stored; without an index the stored node is the
		// array itself.
		Run<JsGetJs>(a => { a.jsValue = "/JS/v/arr"; a.index = 1; a.storeJs = "/JS/j"; });
		Assert.Equal("y", S("/JS/j"));
		Run<JsGetJs>(a => { a.jsValue = "/JS/v/arr"; a.storeJs = "/JS/j"; });
		Assert.Same(J("/JS/v/arr"), J("/JS/j"));
		// Index 2 names the third key, k2; k1 is at index 1, and a missing key gives -1.
		Run<JsGetKey>(a => { a.jsValue = "/JS/v/obj"; a.index = 2; a.storeJs = "/JS/k"; });
		Assert.Equal("k2", S("/JS/k"));
		Run<JsGetIndexFromKey>(a => { a.jsValue = "/JS/v/obj"; a.jsKey = "k1"; a.storeJs = "/JS/k"; });
		Assert.Equal("1", S("/JS/k"));
		Run<JsGetIndexFromKey>(a => { a.jsValue = "/JS/v/obj"; a.jsKey = "zz"; a.storeJs = "/JS/k"; });
		Assert.Equal("-1", S("/JS/k"));
		Run<JsGetChildCount>(a => { a.jsValue = "/JS/v/obj"; a.storeJs = "/JS/n"; });
		Assert.Equal("3", S("/JS/n"));
		// A missing node counts as 0 children.
		Run<JsGetChildCount>(a => { a.jsValue = "/DB/none"; a.storeJs = "/JS/n"; });
		Assert.Equal("0", S("/JS/n"));
		// k0 and k2 hold "true", so the count is 2.
		Run<JsGetTrueCount>(a => { a.jsValue = "/JS/v/obj"; a.storeJs = "/JS/n"; });
		Assert.Equal("2", S("/JS/n"));

		// The search results are expected under /JS/findKeyArray: slot 0 is the matched database
		// node itself, and slots 1 and 2 hold "0" and "1".
		Run<JsGetNodeFromString>(a => a.valueJs = "h01");
		Run<JsFindNodeFromString>(a => a.valueJs = "h00");
		Run<JsFindNodeFromString>(a => a.valueJs = "h01");
		Assert.Same(db.GetData("user/characters/1"), J("/JS/findKeyArray/0"));
		Assert.Equal("0 1", S("/JS/findKeyArray/1") + " " + S("/JS/findKeyArray/2"));
	}

	[Fact]
	public void SettersWriteLiteralsAndSequences()
	{
		FsmBool flag = new FsmBool("f");
		Run<JsSetInt>(a => { a.value = 5; a.storeJs = "/JS/i"; });
		Run<JsSetFloat>(a => { a.value = 2.5f; a.storeJs = "/JS/f"; });
		// A bool is stored as "False" with a capital letter, and also copied to the FsmBool.
		Run<JsSetBool>(a => { a.value = false; a.storeJs = "/JS/b"; a.store = flag; });
		Run<JsSetVector>(a => { a.value = new Vector3(1, 2.5f, -3); a.storeJs = "/JS/v"; });
		Assert.Equal("5 2.5 False", S("/JS/i") + " " + S("/JS/f") + " " + S("/JS/b"));
		Assert.False(flag.Value);
		Assert.Equal("""["1","2.5","-3"]""", J("/JS/v").ToString());

		// Count 2 from start 3 gives the object keys "3" and "4", not an array.
		Run<JsSetKeyArray>(a => { a.jsArrayCount = "2"; a.startArrayIndex = 3; a.value = Var(VariableType.String, "x"); a.storeJs = "/JS/ka"; });
		Assert.Equal("""{"3":"x","4":"x"}""", J("/JS/ka").ToString());
		// The count comes from /JS/i, which holds 5, so keys 0 to 4 are written.
		Run<JsArraySetValue>(a => { a.jsArrayCount = "/JS/i"; a.value = Var(VariableType.Int, i: 7); a.storeJs = "/JS/sv"; });
		Assert.Equal("""{"0":"7","1":"7","2":"7","3":"7","4":"7"}""", J("/JS/sv").ToString());
		// Three entries from index 5, starting at 10 and adding 2 each: 10, 12, 14.
		Run<JsArraySetIndex>(a => { a.jsArrayCount = "3"; a.startIndex = 5; a.startValueJs = "10"; a.addValueJs = "2"; a.storeJs = "/JS/si"; });
		Assert.Equal("""{"5":"10","6":"12","7":"14"}""", J("/JS/si").ToString());
		// For these counts the expected object has four entries, only the first of them true.
		Run<JsSetBoolsFromCount>(a => { a.jsSetFalseCount = "4"; a.jsSetTrueCount = "1"; a.storeJs = "/JS/bc"; });
		Assert.Equal("""{"0":"true","1":"false","2":"false","3":"false"}""", J("/JS/bc").ToString());

		// Stores and values pair by index. Path stores become keys under /JS/bl, and the vector
		// becomes a string array. The last store is not a path, so the looked-up gold value is
		// written into that FsmString itself.
		FsmString[] stores = Strs("/JS/bl/name", "/JS/bl/pos", "/JS/bl/n", "literal");
		Run<JsBuilder>(a =>
		{
			a.jsStores = stores;
			a.jsValues = new[] { Var(VariableType.String, "/DB/user/nickname"), Var(VariableType.Vector3, v: new Vector3(1, 2, 3)), Var(VariableType.Int, i: 9), Var(VariableType.String, "/DB/user/gold") };
		});
		Assert.Equal("""{"name":"Slugger","pos":["1","2","3"],"n":"9"}""", J("/JS/bl").ToString());
		Assert.Equal("1000", stores[3].Value);

		FsmString built = new FsmString("r");
		// The separator follows every item, the last included.
		Run<JsBuildString>(a => { a.jsValues = Strs("a", "/DB/user/nickname"); a.separator = ","; a.storeResultJs = "/JS/s"; a.storeResult = built; });
		Assert.Equal("a,Slugger,", S("/JS/s"));
		Assert.Equal("a,Slugger,", built.Value);
	}

	[Fact]
	public void FormatsOverLookedUpValues()
	{
		FsmString result = new FsmString("r");
		Run<JsFormatString>(a => { a.format = "{0} has {1} gold"; a.jsValues = Strs("/DB/user/nickname", "/DB/user/gold"); a.storeResultJs = "/JS/f"; a.storeResult = result; });
		Assert.Equal("Slugger has 1000 gold", S("/JS/f"));
		Assert.Equal("Slugger has 1000 gold", result.Value);
		Set("/JS/fmt", "<{0}>");
		// The format itself is read from a path; the .value suffix selects the stored string.
		Run<JsFormatString>(a => { a.format = "/JS/fmt.value"; a.jsValues = Strs("x"); a.storeResultJs = "/JS/f"; });
		Assert.Equal("<x>", S("/JS/f"));
		// With storeGetJs, the formatted text is used as a path and what it points to is stored;
		// for an object node that is the same instance.
		Run<JsFormatString>(a => { a.format = "/DB/user/{0}"; a.jsValues = Strs("nickname"); a.storeGetJs = true; a.storeResultJs = "/JS/f"; });
		Assert.Equal("Slugger", S("/JS/f"));
		Run<JsFormatString>(a => { a.format = "/DB/user/{0}"; a.jsValues = Strs("catchers"); a.storeGetJs = true; a.storeResultJs = "/JS/node"; });
		Assert.Same(db.GetData("user/catchers"), J("/JS/node"));
		// {2} has no matching value, so an empty string is stored, and the action still finishes
		// despite everyFrame.
		JsFormatString bad = Run<JsFormatString>(a => { a.format = "{0}{2}"; a.jsValues = Strs("x"); a.storeResultJs = "/JS/bad"; a.everyFrame = true; });
		Assert.True(bad.Finished);
		Assert.Equal("", S("/JS/bad"));

		// The id read through jsValues fills the formatValues path, and the name found there fills
		// {0} of format.
		Run<JsFormatStringEx>(a => { a.format = "{0}!"; a.formatValues = Strs("/DB/characters/{0}/name"); a.jsValues = Strs("/DB/user/characters/1/id"); a.storeResultJs = "/JS/f"; });
		Assert.Equal("Kim Younghee!", S("/JS/f"));

		// GetFsmInt and GetFsmString read the running FSM's variables by name.
		pm.FsmVariables.IntVariables = new[] { new FsmInt("count") { Value = 4 } };
		pm.FsmVariables.StringVariables = new[] { new FsmString("who") { Value = "me" } };
		Run<JsFormatStringType>(a =>
		{
			// 2.5 with 0.0 stays 2.5, and 1000 under D3 keeps all its digits because it already
			// has more than three.
			a.format = "{0:0.0}|{1:D3}|{2}|{3}|{4}";
			a.jsTypes = new[] { JsFormatStringType.varType.Float, JsFormatStringType.varType.Int, JsFormatStringType.varType.GetFsmInt, JsFormatStringType.varType.GetFsmString, JsFormatStringType.varType.String };
			a.jsValues = Strs("2.5", "/DB/user/gold", "count", "who", "/DB/user/nickname");
			a.storeResultJs = "/JS/f";
		});
		Assert.Equal("2.5|1000|4|me|Slugger", S("/JS/f"));
		// Types given as strings: 7 under D2 becomes 07.
		Run<JsFormatStringTypeFixed>(a => { a.format = "{0:D2}/{1}"; a.jsTypes = new[] { "Int", "GetFsmInt" }; a.jsValues = Strs("7", "count"); a.storeResultJs = "/JS/f"; });
		Assert.Equal("07/4", S("/JS/f"));
	}

	/// <summary>
	/// Int division truncates (7/2 is 3). Division or remainder by zero gives 0, "2.5" as Int is
	/// read as 2, and an empty operand counts as 0 (Max of -2 and 0 is 0). 1.5 times gold 1000
	/// gives 1500.
	/// </summary>
	[Theory]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Add, "7", "5", "12")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Divide, "7", "2", "3")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Remainder, "7", "4", "3")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Divide, "7", "0", "0")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Remainder, "7", "0", "0")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Add, "2.5", "1", "3")]
	[InlineData(JsOperation.varType.Int, JsOperation.Operation.Max, "-2", "", "0")]
	[InlineData(JsOperation.varType.Float, JsOperation.Operation.Multiply, "1.5", "/DB/user/gold", "1500")]
	[InlineData(JsOperation.varType.Float, JsOperation.Operation.Subtract, "1", "0.25", "0.75")]
	[InlineData(JsOperation.varType.Float, JsOperation.Operation.Min, "1", "0.25", "0.25")]
	public void OperationOnScalars(JsOperation.varType type, JsOperation.Operation oper, string v1, string v2, string result)
	{
		FsmString store = new FsmString("r");
		Run<JsOperation>(a => { a.storeType = type; a.oper = oper; a.jsValue1 = v1; a.jsValue2 = v2; a.storeJs = "/JS/r"; a.store = store; });
		Assert.Equal(result, S("/JS/r"));
		Assert.Equal(result, store.Value);
	}

	[Fact]
	public void OperationsOnVectorsCountersClampsRandomsAndBools()
	{
		Put("/JS/a", """["1","2","3"]""");
		Put("/JS/b", """["2","1","1"]""");
		// (1,2,3) + (2,1,1) gives (3,3,4).
		Run<JsOperation>(a => { a.storeType = JsOperation.varType.Vector3; a.jsValue1 = "/JS/a"; a.jsValue2 = "/JS/b"; a.storeJs = "/JS/sum"; });
		Assert.Equal("""["3","3","4"]""", J("/JS/sum").ToString());
		Run<JsOperation>(a => { a.storeType = JsOperation.varType.Vector3; a.oper = JsOperation.Operation.Multiply; a.jsValue1 = "/JS/a"; a.jsValue2 = "/JS/b"; a.storeJs = "/JS/mul"; });
		Assert.Equal("""["2","4","6"]""", J("/JS/mul").ToString());
		// Vector2 keeps two components: the max of (1,2) and (2,1) is (2,2).
		Run<JsOperation>(a => { a.storeType = JsOperation.varType.Vector2; a.oper = JsOperation.Operation.Max; a.jsValue1 = "/JS/a"; a.jsValue2 = "/JS/b"; a.storeJs = "/JS/max"; });
		Assert.Equal("""["2","2"]""", J("/JS/max").ToString());
		// A missing operand writes nothing, so /JS/none never appears.
		Run<JsOperation>(a => { a.storeType = JsOperation.varType.Vector3; a.jsValue1 = "/JS/a"; a.jsValue2 = "/DB/none"; a.storeJs = "/JS/none"; });
		Assert.False(J("/JS").AsObject.ContainsKey("none"));

		// Gold 1000 plus -5 gives 995; "abc" counts as 0, so 0 + 3 gives 3.
		Run<JsAddInt>(a => { a.jsValue = "/DB/user/gold"; a.value = -5; a.storeJs = "/JS/n"; a.store = new FsmInt(); });
		Assert.Equal("995", S("/JS/n"));
		Run<JsAddInt>(a => { a.jsValue = "abc"; a.value = 3; a.storeJs = "/JS/n"; a.store = new FsmInt(); });
		Assert.Equal("3", S("/JS/n"));
		// The three runs take /JS/n from 3 to 5.
		Run<JsAddIntFromTrue>(a => { a.jsBool = "true"; a.valueJs = "/JS/n"; a.storeJs = "/JS/n"; });
		Run<JsAddIntFromTrue>(a => { a.jsBool = "yes"; a.valueJs = "/JS/n"; a.storeJs = "/JS/n"; });
		Run<JsAddIntFromTrue>(a => { a.jsBool = "yes"; a.compare = JsAddIntFromTrue.eCompare.False; a.valueJs = "/JS/n"; a.storeJs = "/JS/n"; });
		Assert.Equal("5", S("/JS/n"));

		// 12 clamped to [0, 5], the max read from /JS/n, gives 5; -0.5 clamped to [0.25, 1] gives
		// 0.25.
		Run<JsClamp>(a => { a.jsValue = "12"; a.jsMinValue = "0"; a.jsMaxValue = "/JS/n"; a.storeJs = "/JS/c"; });
		Assert.Equal("5", S("/JS/c"));
		Run<JsClamp>(a => { a.storeType = JsClamp.varType.Float; a.jsValue = "-0.5"; a.jsMinValue = "0.25"; a.jsMaxValue = "1"; a.storeJs = "/JS/c"; });
		Assert.Equal("0.25", S("/JS/c"));
		Run<JsRandomFloat>(a => { a.minJs = "2"; a.maxJs = "/JS/n"; a.storeJs = "/JS/r"; });
		Assert.InRange(float.Parse(S("/JS/r")), 2f, 5f);

		string ops = "";
		// /DB/user/item/item00 resolves to true, so AND with "true" gives True. In the second pair
		// "yes" acts as false, so "yes" AND true gives False.
		foreach (JsBoolOperator.Operation op in new[] { JsBoolOperator.Operation.AND, JsBoolOperator.Operation.NAND, JsBoolOperator.Operation.OR, JsBoolOperator.Operation.XOR })
		{
			Run<JsBoolOperator>(a => { a.jsBool1 = "true"; a.jsBool2 = "/DB/user/item/item00"; a.operation = op; a.storeResultJs = "/JS/b"; });
			Run<JsBoolOperator>(a => { a.jsBool1 = "yes"; a.jsBool2 = "true"; a.operation = op; a.storeResultJs = "/JS/b2"; });
			ops += S("/JS/b") + S("/JS/b2") + " ";
		}
		Assert.Equal("TrueFalse FalseTrue TrueTrue FalseTrue ", ops);
	}

	[Theory]
	[InlineData("3", "10", "less", false, false, true, true)]
	[InlineData("2.5", "2.50", "equal", false, true, false, true)]
	[InlineData("", "0", "equal", false, true, false, true)]
	[InlineData("11", "3", "greater", false, false, true, false)]
	[InlineData("05", "5", "equal", false, true, false, true)]
	[InlineData("x", "x", "equal", true, true, false, true)]
	[InlineData("a", "b", "equal", false, true, false, true)]
	public void Compares(string v1, string v2, string compare, bool stringEqual, bool floatEqual, bool intNotEqual, bool lessEqual)
	{
		// v1 is read from a path and v2 is a literal. JsCompare compares numbers, so "05" equals
		// "5", and "a" equals "b" because neither is numeric. JsTest compares strings by default,
		// so only "x" with "x" is true.
		Set("/JS/v1", v1);
		Run<JsCompare>(a => { a.jsValue1 = "/JS/v1"; a.jsValue2 = v2; a.equal = E("equal"); a.lessThan = E("less"); a.greaterThan = E("greater"); });
		Assert.Equal(compare, Sent);
		Run<JsTest>(a => { a.jsValue1 = "/JS/v1"; a.jsValue2 = v2; a.isTrue = E("True"); a.isFalse = E("False"); });
		Assert.Equal(stringEqual.ToString(), Sent);
		Run<JsTest>(a => { a.jsValue1 = "/JS/v1"; a.jsValue2 = v2; a.type = JsTest.varType.Float; a.isTrue = E("True"); a.isFalse = E("False"); });
		Assert.Equal(floatEqual.ToString(), Sent);
		Run<JsSetBoolTest>(a => { a.jsValue1 = "/JS/v1"; a.jsValue2 = v2; a.type = JsSetBoolTest.varType.Int; a.compare = JsSetBoolTest.eCompare.NotEqual; a.storeJs = "/JS/t"; });
		Assert.Equal(intNotEqual.ToString(), S("/JS/t"));
		Run<JsSetBoolCompare>(a => { a.jsInteger1 = "/JS/v1"; a.jsInteger2 = v2; a.compare = JsSetBoolCompare.eCompare.LessEqual; a.storeJs = "/JS/le"; });
		Assert.Equal(lessEqual.ToString(), S("/JS/le"));
	}

	[Fact]
	public void BoolTestAndSwitchSendTheirEvents()
	{
		// JsBoolTest treats "yes" and item00 as true, and the empty string and "false" as false.
		string sent = "";
		foreach (string v in new[] { "yes", "", "false", "/DB/user/item/item00" })
		{
			Run<JsBoolTest>(a => { a.jsBoolVariable = v; a.isTrue = E("t"); a.isFalse = E("f"); });
			sent += Sent;
		}
		Assert.Equal("tfft", sent);

		FsmEvent[] events = { E("ea"), E("eb"), E("ec") };
		foreach (string v in new[] { "b", "05", "z" })
		{
			Set("/JS/x", v);
			// "05" matches "5", so ec is sent; "z" matches nothing and no event is raised.
			Run<JsSwitch>(a => { a.jsVariable = "/JS/x"; a.jsCompareTo = Strs("a", "b", "5"); a.sendEvent = events; });
			Assert.Equal(v == "b" ? "eb" : v == "05" ? "ec" : null, Sent);
		}
		// A variable-backed jsVariable with no value raises no event, even against an empty
		// candidate.
		Run<JsSwitch>(a => { a.jsVariable = new FsmString { UseVariable = true }; a.jsCompareTo = Strs(""); a.sendEvent = events; });
		Assert.Null(Sent);
	}

	[Fact]
	public void ArraysAddDeleteGetMatchAndMap()
	{
		// /JS/arr did not exist, so the first add creates it; the path value is resolved before
		// appending.
		Run<JsArrayAdd>(a => { a.jsArray = "/JS/arr"; a.valueJs = "a"; });
		Run<JsArrayAdd>(a => { a.jsArray = "/JS/arr"; a.valueJs = "/DB/user/nickname"; });
		Run<JsArrayAdd>(a => { a.jsArray = "/JS/arr"; a.valueJs = "b"; });
		Assert.Equal("""["a","Slugger","b"]""", J("/JS/arr").ToString());
		Put("/JS/more", """["b","c"]""");
		// isEqualExclude skips "b", already present, giving four items; without it the duplicate
		// is kept, giving five. A missing first array yields just the second.
		Run<JsArrayAddArray>(a => { a.jsArray0 = "/JS/arr"; a.jsArray1 = "/JS/more"; a.isEqualExclude = true; a.storeJs = "/JS/all"; });
		Assert.Equal("""["a","Slugger","b","c"]""", J("/JS/all").ToString());
		Run<JsArrayAddArray>(a => { a.jsArray0 = "/JS/arr"; a.jsArray1 = "/JS/more"; a.storeJs = "/JS/all"; });
		Assert.Equal(5, J("/JS/all").Count);
		Run<JsArrayAddArray>(a => { a.jsArray0 = "/JS/none"; a.jsArray1 = "/JS/more"; a.storeJs = "/JS/all"; });
		Assert.Equal("""["b","c"]""", J("/JS/all").ToString());
		// Index 1 removes the nickname, then "a" goes; deleting "zz", which is absent, changes
		// nothing.
		Run<JsArrayDelFromIndex>(a => { a.jsArray = "/JS/arr"; a.indexJs = "1"; });
		Run<JsArrayDelFromValue>(a => { a.jsArray = "/JS/arr"; a.valueJs = "a"; });
		Run<JsArrayDelFromValue>(a => { a.jsArray = "/JS/arr"; a.valueJs = "zz"; });
		Assert.Equal("""["b"]""", J("/JS/arr").ToString());
		FsmString got = new FsmString("g");
		Run<JsArrayGetValue>(a => { a.arrayJs = "/JS/more"; a.index = 1; a.storeJs = "/JS/g"; a.store = got; });
		Assert.Equal("c", S("/JS/g"));
		Assert.Equal("c", got.Value);

		Run<JsArraySetMatch>(a => { a.nodeJs1 = "/DB/item"; a.nodeJs2 = "/DB/user/item"; a.storeArrayJs = "/JS/match"; });
		Assert.Equal("""["item00","item01"]""", J("/JS/match").ToString());

		Put("/JS/keys", """["item01","none","item00"]""");
		// The "none" key is not in /DB/item and is skipped; output keeps the order of the key
		// array. Formats apply to the named direct fields, while nested price/value stays "100".
		// The database item itself is unchanged.
		Run<JsArrayToObjects>(a => { a.jsArray = "/JS/keys"; a.jsObjects = "/DB/item"; a.keys = Strs("name", "value"); a.formats = Strs("<{0}>", "x{0}"); a.storeJs = "/JS/objs"; });
		Assert.Equal("item01 item00", Keys("/JS/objs"));
		Assert.Equal("<Gold up>", S("/JS/objs/item01/name"));
		Assert.Equal("100", S("/JS/objs/item00/price/value"));
		Assert.Equal("Power up", db.GetData("item/item00/name").Value);
	}

	[Fact]
	public void SortsByFieldAndFirsts()
	{
		Put("/JS/o", """{"a":{"n":"3"},"b":{"n":"1"},"c":{"n":"2"},"d":{"n":"1"}}""");
		// Ascending by numeric n puts the tied b before d. The descending run gives the exact
		// reverse of that order, so d now precedes b.
		Run<JsSort>(a => { a.nodeJs = "/JS/o"; a.keyJs = "n"; });
		Assert.Equal("b d c a", Keys("/JS/o"));
		Run<JsSort>(a => { a.nodeJs = "/JS/o"; a.keyJs = "n"; a.sort = JsSort.eSort.descending; });
		Assert.Equal("a c d b", Keys("/JS/o"));
		Put("/JS/arr", """[{"n":"3"},{"n":"-1"},{"n":"2"}]""");
		Run<JsSort>(a => { a.nodeJs = "/JS/arr"; a.keyJs = "n"; });
		Assert.Equal("""[{"n":"-1"},{"n":"2"},{"n":"3"}]""", J("/JS/arr").ToString());

		Put("/JS/arr", """[{"t":"y"},{"t":"x"},{"t":"z"},{"t":"x","i":"2"}]""");
		// Entries whose t is "x" move to the front in their original order; the rest keep theirs.
		Run<JsSortFirst>(a => { a.nodeJs = "/JS/arr"; a.keyJs = "t"; a.FirstValueJs = "x"; });
		Assert.Equal("""[{"t":"x"},{"t":"x","i":"2"},{"t":"y"},{"t":"z"}]""", J("/JS/arr").ToString());
		// c has n "2" and moves first; a, d, b keep the order left by the descending sort.
		Run<JsSortFirst>(a => { a.nodeJs = "/JS/o"; a.keyJs = "n"; a.FirstValueJs = "2"; });
		Assert.Equal("c a d b", Keys("/JS/o"));

		Put("/JS/f", """{"a":{"T":"2"},"b":{"recvPoint":"true","lastConnectCounter":"5"},"c":{"T":"1"},"d":{"recvPoint":"true","lastConnectCounter":"1"}}""");
		// Entries with recvPoint "true" lead, ordered by lastConnectCounter (d at 1, b at 5); the
		// rest follow by T. Descending reorders only the rest.
		Run<JsFirstSort>(a => a.nodeJs = "/JS/f");
		Assert.Equal("d b c a", Keys("/JS/f"));
		Run<JsFirstSort>(a => { a.nodeJs = "/JS/f"; a.sort = JsFirstSort.eSort.descending; });
		Assert.Equal("d b a c", Keys("/JS/f"));

		Put("/JS/fr", """{"a":{"sendTime":"30"},"b":{"recvPoint":"true","lastConnectCounter":"9"},"c":{"sendTime":"0","lastConnectCounter":"2"},"d":{"sendTime":"10"}}""");
		// b, with recvPoint, leads; the others follow by sendTime 0, 10, 30. A missing node still
		// finishes.
		Run<JsFriendSort>(a => a.nodeJs = "/JS/fr");
		Assert.Equal("b c d a", Keys("/JS/fr"));
		Assert.True(Run<JsFriendSort>(a => a.nodeJs = "/DB/none").Finished);
	}

	[Fact]
	public void DeletesAndMerges()
	{
		Put("/JS/d", """{"a":"1","b":"2","c":"3","x":"4","y":"5"}""");
		Put("/JS/keys", """["a","b"]""");
		// deleteJs "false" keeps y. A missing node is a no-op, and a missing key array still
		// finishes, leaving only y.
		Run<JsDel>(a => a.jsValue = "/JS/d/x");
		Run<JsDel>(a => { a.jsValue = "/JS/d/y"; a.deleteJs = "false"; });
		Run<JsDelFromKey>(a => { a.jsNode = "/JS/d"; a.keyJs = "c"; });
		Run<JsDelFromKey>(a => { a.jsNode = "/JS/none"; a.keyJs = "c"; });
		Run<JsDelFromKeyArray>(a => { a.jsNode = "/JS/d"; a.arrayJs = "/JS/keys"; });
		Assert.True(Run<JsDelFromKeyArray>(a => { a.jsNode = "/JS/d"; a.arrayJs = "/DB/none"; }).Finished);
		Assert.Equal("y", Keys("/JS/d"));
		Run<JsDel>(a => a.jsValue = "/DB/user/catchers/0");
		Assert.Equal(0, db.GetData("user/catchers").Count);
		// JsClear drops the running FSM's entry from JsonPlaymaker.jsonList.
		Run<JsClear>(a => { });
		Assert.False(JsonPlaymaker.jsonList.ContainsKey(pm.Fsm));

		Put("/JS/from", """{"a":"1","o":{"x":"2"},"arr":["n"]}""");
		Put("/JS/to", """{"a":"0","o":{"x":"1","y":"3"},"arr":["o","p"],"k":"keep"}""");
		// Scalars are overwritten and objects merged key by key (y kept). Arrays are replaced
		// whole, and keys absent from the source survive.
		Run<JsReplaceJs>(a => { a.jsValue = "/JS/from"; a.storeJs = "/JS/to"; });
		Assert.Equal("""{"a":"1","o":{"x":"2","y":"3"},"arr":["n"],"k":"keep"}""", J("/JS/to").ToString());
		Put("/JS/empty", "{}");
		Run<JsReplaceJs>(a => { a.jsValue = "/JS/from"; a.storeJs = "/JS/empty"; });
		Assert.Equal("""{"a":"1","o":{"x":"2"},"arr":["n"]}""", J("/JS/empty").ToString());
		Put("/JS/flat", """{"o":"0"}""");
		// o was a string and becomes the object in its old first place; new keys are appended.
		Run<JsReplaceJs>(a => { a.jsValue = "/JS/from"; a.storeJs = "/JS/flat"; });
		Assert.Equal("""{"o":{"x":"2"},"a":"1","arr":["n"]}""", J("/JS/flat").ToString());
		// Without isNullNewStore a missing target is not created; with it, the copy is made.
		Run<JsReplaceJs>(a => { a.jsValue = "/JS/to"; a.storeJs = "/DB/copy"; });
		Assert.Null(db.GetData("copy"));
		Run<JsReplaceJs>(a => { a.jsValue = "/JS/from/o"; a.storeJs = "/DB/copy"; a.isNullNewStore = true; });
		Assert.Equal("""{"x":"2"}""", db.GetData("copy").ToString());
	}

	[Fact]
	public void TimeCountShowsTheWholeDaysElapsedAndEachLargestUnitFirst()
	{
		// 90061 is 86400 + 3600 + 60 + 1, so each unit is 1. 3456000 is 40 whole days, so every
		// lower unit is 0. 125 is 2 min 5 s, giving "02:05", and 45 is shown alone. recursive
		// reaches the nested nodes.
		Put("/JS/t", """{"timeCount":"90061","long":{"timeCount":"3456000"},"m":{"timeCount":"125"},"s":{"timeCount":"45"}}""");
		Run<JsTimeCount2TimeStr>(a => { a.jsNode = "/JS/t"; a.recursive = true; });
		Assert.Equal("1day 1hours 1min 1second", S("/JS/t/timeStr"));
		Assert.Equal("40day 0hours 0min 0second", S("/JS/t/long/timeStr"));
		Assert.Equal("02:05", S("/JS/t/m/timeStr"));
		Assert.Equal("45", S("/JS/t/s/timeStr"));
	}
}
