/*
 * Checks the PlayMaker actions that turn table and user JSON into card displays, reward displays,
 * stats, stars, progress text and time text. Each test configures one action through Run with a
 * lambda and then asserts on the strings or JSON nodes it stored at /JS/ or /DB/ key paths.
 * db.SetData changes the user data between runs, so one action can be checked against several
 * states. The expected numbers come from the TablesWorld fixture data and hold only for that data.
 */
using System;
using DMSimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class CardActionTests : TablesWorld
{
	[Fact]
	public void CardsForTheEquippedAthleteCatcherBatAndACollectionEntry()
	{
		// With no valueKeyJs the equipped character is shown: name, four stats, skills, level
		// through "LV{0}", five star flags with the first two on, and table "character".
		Run<FB2ID2CardDisplay>(a => { a.keys = Strs("lv"); a.formats = Strs("LV{0}"); a.storeJs = "/JS/card"; });
		Assert.Equal("Hong Gildong", S("/JS/card/name"));
		Assert.Equal("""["310","255","200","300"]""", J("/JS/card/stat").ToString());
		Assert.Equal("""{"fastball":"5","curve":"2","slider":"0.3","fireball":"1"}""", J("/JS/card/skills").ToString());
		Assert.Equal("LV2", S("/JS/card/lv"));
		Assert.Equal("""{"0":"true","1":"true","2":"false","3":"false","4":"false"}""", J("/JS/card/stars").ToString());
		Assert.Equal("false", S("/JS/card/attr"));
		Assert.Equal("character", S("/JS/card/table"));

		// After lv is raised, the level text becomes "MAX" plus a number: stored lv 3 gives
		// "MAX4", and the bat's lv 4 gives "MAX5", one above the stored value in both cases.
		db.SetData("user/characters/0/lv", "3");
		db.SetData("user/bats/0/lv", "4");
		Run<FB2ID2CardDisplay>(a => { a.keys = Strs("lv"); a.formats = Strs("LV{0}"); a.storeJs = "/JS/card"; });
		Assert.Equal("MAX4", S("/JS/card/lv"));
		Run<FB2ID2CardDisplay>(a => { a.valueKeyJs = "bat"; a.keys = Strs("lv"); a.formats = Strs("LV{0}"); a.storeJs = "/JS/bat"; });
		Assert.Equal("MAX5", S("/JS/bat/lv"));
		Assert.Equal("bat", S("/JS/bat/table"));
		// With no keys and isLvUp false, the catcher's lv is stored as the raw "1", and only the
		// fourth stat is filled.
		Run<FB2ID2CardDisplay>(a => { a.valueKeyJs = "catcher"; a.keys = Strs(); a.isLvUp = false; a.storeJs = "/JS/c"; });
		Assert.Equal("Catcher Park", S("/JS/c/name"));
		Assert.Equal("1", S("/JS/c/lv"));
		Assert.Equal("50", S("/JS/c/stat/3"));
		// valueKeyJs can also be a path into a user list; that entry still reports table
		// "character".
		Run<FB2ID2CardDisplay>(a => { a.valueKeyJs = "characters/1"; a.keys = Strs(); a.storeJs = "/JS/h"; });
		Assert.Equal("Kim Younghee", S("/JS/h/name"));
		Assert.Equal("character", S("/JS/h/table"));
		Assert.Equal("true", S("/JS/h/stars/2"));
		// Key2Card returns null when the key names nothing under the given user node.
		Assert.Null(FB2ID2CardDisplay.Key2Card("/DB/user", "nothing", true, pm.Fsm));

		// This action takes a JSON path directly, and cardType says which table the entry belongs
		// to.
		Run<FB2Js2CardDisplay>(a => { a.cardType = FB2Js2CardDisplay.eCardType.playerCatcher; a.valueJs = "/DB/user/catchers/0"; a.keys = Strs("lv"); a.formats = Strs("Lv{0}"); a.storeJs = "/JS/one"; });
		Assert.Equal("Lv2", S("/JS/one/lv"));
		Assert.Equal("""["0","0","0","50"]""", J("/JS/one/stat").ToString());
		Assert.Equal("catcher", S("/JS/one/table"));
		// tableBatID takes a table id instead of a user entry and gives the same name, stars and
		// table fields.
		Run<FB2Js2CardDisplay>(a => { a.cardType = FB2Js2CardDisplay.eCardType.tableBatID; a.valueJs = "bat02"; a.keys = Strs(); a.storeJs = "/JS/one"; });
		Assert.Equal("Metal bat", S("/JS/one/name"));
		Assert.Equal("true", S("/JS/one/stars/1"));
		Assert.Equal("bat", S("/JS/one/table"));

		Run<FB2GetCardStat>(a => { a.sourceJs = "/DB/characters"; a.valueJs = "/DB/user/characters/0"; a.storeJs = "/JS/stat"; });
		Assert.Equal("""["310","255","200","300"]""", J("/JS/stat").ToString());
		// zeroToFalse writes "false" where a stat is zero; the all-"false" result for the second
		// character depends on it.
		Run<FB2GetCardStat>(a => { a.valueJs = "/DB/user/characters/1"; a.zeroToFalse = true; a.storeJs = "/JS/stat"; });
		Assert.Equal("""["false","false","false","false"]""", J("/JS/stat").ToString());
	}

	/// <summary>
	/// Each row gives an exclusion, a filter, the expected key order and the count. With neither
	/// set, sorting by grade in descending order puts entry 1 before entry 0. notInclude "0" leaves
	/// only "1". The grade-2 filter keeps only "0". A maxCount of 5, larger than the list, still
	/// gives both. max 0 leaves maxCount unset.
	/// </summary>
	[Theory]
	[InlineData("", "", "1 0", "2")]
	[InlineData("0", "", "1", "1")]
	[InlineData("", "/JS/where", "0", "1")]
	[InlineData("", "", "1 0", "2", 5)] // maxCount past the list
	public void CardListsExcludeFilterSortAndCount(string notInclude, string where, string keys, string count, int max = 0)
	{
		// Written for every row, but only the row that sets whereJs reads it.
		Put("/JS/where", """{"grade":["2"]}""");
		Run<FB2Js2CardDisplayArray>(a =>
		{
			a.valueJs = "/DB/user/characters";
			if (notInclude != "") a.notIncludeJs = notInclude;
			if (where != "") a.whereJs = where;
			if (max > 0) a.maxCount = max;
			a.sortKeyJs = "grade";
			a.sort = FB2Js2CardDisplayArray.eSort.descending;
			a.keys = Strs("lv");
			a.formats = Strs("Lv{0}");
			a.storeJs = "/JS/cards";
			a.storeCountJs = "/JS/n";
		});
		// The result keys are the source indices in sorted order, so the first key names the top
		// card.
		Assert.Equal(keys, string.Join(" ", J("/JS/cards").AsObject.Dict.Keys));
		Assert.Equal(count, S("/JS/n"));
		string first = "/JS/cards/" + keys.Split(' ')[0];
		Assert.Equal("character", S(first + "/table"));
		Assert.StartsWith("Lv", S(first + "/lv"));
	}

	[Fact]
	public void RewardsAsDisplays()
	{
		// The empty lambda uses the defaults, which read /JS/bonus and write /JS/display. A data
		// key gives a title, a texture path and "false" for card and sprite.
		Put("/JS/bonus", """{"key":"/DB/item/item00","count":"2"}""");
		Run<FB2Key2BonusDisplay>(a => { });
		Assert.Equal("""{"title":"Name:Power up +2Count","texture":"Assets/UI/Item/item00.png","card":"false","sprite":"false","type":"data"}""", J("/JS/display").ToString());
		// A character key gives a card display instead: cardFormat wraps the name, the nested card
		// carries its table and stars, and texture is "false".
		Put("/JS/bonus", """{"key":"/DB/characters/h01","count":"1"}""");
		Run<FB2Key2BonusDisplay>(a => a.cardFormat = "{0} card");
		Assert.Equal("Kim Younghee card", S("/JS/display/title"));
		Assert.Equal("characters", S("/JS/display/card/table"));
		Assert.Equal("true", S("/JS/display/card/stars/2"));
		Assert.Equal("card", S("/JS/display/type"));
		Assert.Equal("false", S("/JS/display/texture"));

		// Each list entry is rewritten in place. The gold entry gets a text, a sprite and type
		// "data", and the message entry keeps its own text and gets type "message".
		Put("/JS/list", """[{"key":"gold","count":"5"},{"key":"message","count":"1","text":"keep"}]""");
		Run<FB2KeyList2BonusDisplays>(a => a.valueJs = "/JS/list");
		Assert.Equal("골드 +5", S("/JS/list/0/text"));
		Assert.Equal("gold", S("/JS/list/0/sprite"));
		Assert.Equal("data", S("/JS/list/0/type"));
		Assert.Equal("keep", S("/JS/list/1/text"));
		Assert.Equal("message", S("/JS/list/1/type"));

		// Copies the first international league into "league" so the bonus roles are read from
		// there.
		db.SetData("league", db.GetData("international/0/0"));
		Run<FB2BonusIndex2Key>(a => a.storeKeyJs = "/JS/key");
		Assert.Equal("/DB/item/item00", S("/JS/key"));
		Run<FB2BonusIndex2Key>(a => { a.indexJs = "1"; a.storeKeyJs = "/JS/key"; });
		Assert.Equal("/DB/characters/h01", S("/JS/key"));
		// No character has grade 9, so the lookup finds nothing. The action still finishes, and
		// /JS/key still holds the character key afterwards.
		db.SetData("league/bonusRole/1/where/grade/0", "9"); // no such character
		Assert.True(Run<FB2BonusIndex2Key>(a => { a.indexJs = "1"; a.storeKeyJs = "/JS/key"; }).Finished);
		Assert.Equal("/DB/characters/h01", S("/JS/key"));
		// With the tournament cleared, index 0 yields "gold" instead of the item key.
		db.SetData("league/tournamentClear", "true");
		Run<FB2BonusIndex2Key>(a => a.storeKeyJs = "/JS/key");
		Assert.Equal("gold", S("/JS/key"));
	}

	[Fact]
	public void BuffItemsAreChargedUntilTheGoldRunsOut()
	{
		// IsLoad is static, so it is cleared before the test and again at its end, so no other
		// test sees the value this action sets.
		FB2SetGoldCheckBuffItem.IsLoad = false;
		DMDataPrefs.SetString("buff/item00", "true");
		DMDataPrefs.SetString("buff/item01", "true");
		DMDataPrefs.SetString("buff/item02", "true");
		db.SetData("user/gold", "200");
		Run<FB2SetGoldCheckBuffItem>(a => { });
		// item00 costs 100; item01 (150) is more than is left; item02 is owned and costs nothing.
		Assert.Equal("100", S("/DB/user/fin/gold"));
		Assert.Equal("false", S("/DB/user/item/item01"));
		Assert.Equal("false", DMDataPrefs.GetString("buff/item01"));
		Assert.Equal("true", DMDataPrefs.GetString("buff/item02"));

		// With 300 gold and item01 set back to true in user data, both paid buffs are charged: 300
		// − 100 − 150 = 50.
		db.SetData("user/gold", "300");
		db.SetData("user/item/item01", "true");
		Run<FB2SetGoldCheckBuffItem>(a => { });
		Assert.Equal("50", S("/DB/user/fin/gold"));
		Assert.True(FB2SetGoldCheckBuffItem.IsLoad);
		FB2SetGoldCheckBuffItem.IsLoad = false;
	}

	[Fact]
	public void MatchAthleteFromTheEquippedCards()
	{
		// Builds the match athlete from the equipped character, bat and user traits. Its skills
		// are the card's four plus homerunSwing, which the card display did not list.
		Run<FB2_MakePlayAthlete>(a => { a.userJs = "/DB/user"; a.storeAthleteJs = "/DB/play/user/athlete"; });
		JSONNode play = db.GetData("play/user/athlete");
		Assert.Equal("h00", play["card"]["id"].Value);
		Assert.Equal("1", play["card"]["lv"].Value);
		Assert.Equal("bat01", play["bat"]["id"].Value);
		Assert.Equal("""{"fastball":"5","curve":"2","slider":"0.3","fireball":"1","homerunSwing":"1"}""", play["skills"].ToString());
		// trait exp 160 is level 2 of upgrade/trait (50, 150, 300); one trait is taken.
		Assert.Equal("2", play["card"]["trait"]["lv"].Value);
		Assert.Equal("1", play["traitPoint"].Value);
		// Same reference, not a copy of the user's node.
		Assert.Same(db.GetData("user/actTrait"), play["actTrait"]);
		Assert.True(play["keep"].AsObject.ContainsKey("mult"));
		Assert.True(play.AsObject.ContainsKey("add"));
	}

	[Fact]
	public void StarsProgressAndTime()
	{
		// For this fixture the total at recordJs is 7. Changing openJs from ["1","0"] to ["0","2"]
		// changes the star count from 6 to 5.
		Put("/JS/open", """["1","0"]""");
		Run<FB2_GetStar>(a => { a.openJs = "/JS/open"; a.storeJs = "/JS/stars"; a.recordJs = "/JS/total"; });
		Assert.Equal("7", S("/JS/total"));
		Assert.Equal("6", S("/JS/stars"));
		Put("/JS/open", """["0","2"]""");
		Run<FB2_GetStar>(a => { a.openJs = "/JS/open"; a.storeJs = "/JS/stars"; a.recordJs = "/JS/total"; });
		Assert.Equal("5", S("/JS/stars"));

		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/count", "3");
		Run<JsProgressFromArray>(a => { });
		// The progress flags are written in C# bool casing ("True"/"False"), unlike the lower-case
		// strings elsewhere.
		Assert.Equal("False", S("/JS/complete"));
		Assert.Equal("True", S("/JS/progress"));
		Assert.Equal("2/3", S("/JS/text"));
		// A count path that does not exist is treated as complete.
		Run<JsProgressFromArray>(a => a.jsCount = "/DB/none");
		Assert.Equal("True", S("/JS/complete"));
		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/count", "2");
		// Once the count is reached, the text at storeProgressJs is empty.
		Run<JsProgressFromArray>(a => a.storeProgressJs = "/JS/text2");
		Assert.Equal("True", S("/JS/complete"));
		Assert.Equal("", S("/JS/text2"));

		// 90061 s = 86400 + 3600 + 60 + 1, so day, hour, minute and second are each 1.
		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/second", "90061");
		Run<JsTime2TimeData>(a => { a.storeDayJs = "/JS/d"; a.storeHoursJs = "/JS/h"; a.storeMinJs = "/JS/m"; a.storeSecJs = "/JS/s"; });
		Assert.Equal("1 1 1 1", S("/JS/d") + " " + S("/JS/h") + " " + S("/JS/m") + " " + S("/JS/s"));
		Run<JsTime2TimeStr>(a => a.formatJs = "{0}:{1:00}:{2:00}");
		// The day is folded into the hours: 24 + 1 gives "25:01:01".
		Assert.Equal("25:01:01", S("/JS/store"));
		Put("/JS/quest", """{"timeCount":"3725","sub":{"timeCount":"65"},"list":[{"timeCount":"5"}]}""");
		// recursive also formats nested objects. 3725 s = 3600 + 120 + 5 gives "1:02:05", 65 s
		// under "sub" gives "01:05", and the entry inside the array gets an empty timeStr.
		Run<JsTimeCount2TimeStr>(a => { a.jsNode = "/JS/quest"; a.formatJs1 = "{0}:{1:00}:{2:00}"; a.recursive = true; });
		Assert.Equal("1:02:05", S("/JS/quest/timeStr"));
		Assert.Equal("01:05", S("/JS/quest/sub/timeStr"));
		Assert.Equal("", S("/JS/quest/list/0/timeStr"));
		// formatJs2 gets seconds as {1}, so 65 s through "{1}s" gives "5s", written under storeKey
		// "short".
		Run<JsTimeCount2TimeStr>(a => { a.jsNode = "/JS/quest/sub"; a.formatJs2 = "{1}s"; a.storeKey = "short"; });
		Assert.Equal("5s", S("/JS/quest/sub/short"));

		// The counter is set 60 s before now; the result may be 61 if a second passes during the
		// run.
		JsonPlaymaker.SetStringFromKey(pm.Fsm, "/JS/ball/ballTimeCounter", ((int)TimeSpan.FromTicks(GetTimeForTotalSecond.GetCurrentTimeTick()).TotalSeconds - 60).ToString());
		FB2RefreshBallTime refresh = Run<FB2RefreshBallTime>(a => { a.nodeJs = "/JS/ball"; a.store = new FsmInt { Value = -1 }; });
		Assert.InRange(refresh.store.Value, 60, 61);
		// A node with no ballTimeCounter leaves store at -1, and a missing node still lets the
		// action finish.
		refresh = Run<FB2RefreshBallTime>(a => { a.nodeJs = "/JS/quest"; a.store = new FsmInt { Value = -1 }; });
		Assert.Equal(-1, refresh.store.Value);
		Assert.True(Run<FB2RefreshBallTime>(a => { a.nodeJs = "/JS/none"; a.store = new FsmInt(); }).Finished);
	}

	[Fact]
	public void KeysReplacedCatcherOptionAndKeysKept()
	{
		Put("/JS/src", """{"k1":{"v":"1"},"k2":"two"}""");
		Put("/JS/des", """{"a":"k1","b":["k2","x"],"c":{"id":"k2"}}""");
		// Any string value that is a key of src is replaced by src's value, including values in
		// arrays and nested objects.
		Run<FB2_ReplaceFromFindKey>(a => { a.srcJs = "/JS/src"; a.desJs = "/JS/des"; });
		Assert.Equal("""{"a":{"v":"1"},"b":["two","x"],"c":{"id":"two"}}""", J("/JS/des").ToString());
		Put("/JS/des", """{"id":"k2","n":"k2","sub":{"id":"k2"},"arr":["k2"]}""");
		// With userKeyJs set to "id", only fields named "id" are replaced, at any depth, and
		// arrays and other fields stay as they are.
		Run<FB2_ReplaceFromFindKey>(a => { a.srcJs = "/JS/src"; a.desJs = "/JS/des"; a.userKeyJs = "id"; });
		Assert.Equal("""{"id":"two","n":"k2","sub":{"id":"two"},"arr":["k2"]}""", J("/JS/des").ToString());

		Run<FB2_SetCatcherOption>(a => { a.abilityValue = "/DB/catchers/c00/option"; a.catcherLvJs = "/DB/user/catchers/0/lv"; a.stringFormatJs = "+{0}"; a.storeOptionJs = "/JS/opt"; });
		Assert.Equal("+50%", S("/JS/opt"));
		// catcherLvJs can be a literal level instead of a path, as with "2" here.
		Run<FB2_SetCatcherOption>(a => { a.abilityValue = "/DB/catchers/c01/option"; a.catcherLvJs = "2"; a.stringFormatJs = "+{0}"; a.storeOptionJs = "/JS/opt"; });
		Assert.Equal("+7", S("/JS/opt"));
		// A plain value as abilityValue is put into the format directly, so lv 1 gives "x1".
		Run<FB2_SetCatcherOption>(a => { a.abilityValue = "/DB/user/catchers/0/lv"; a.stringFormatJs = "x{0}"; a.storeOptionJs = "/JS/opt"; });
		Assert.Equal("x1", S("/JS/opt"));

		GameObject keep = new GameObject("keep");
		new GameObject("gold").transform.parent = keep.transform;
		new GameObject("nickname").transform.parent = keep.transform;
		// Only the keys named by the object's children are kept in the node. The user node ends
		// with gold and nickname, and their values are unchanged.
		Run<FB2_RefreshJsonKey>(a => { a.gameObject = new FsmGameObject { Value = keep }; a.nodeJs = "/DB/user"; });
		Assert.Equal(new[] { "gold", "nickname" }, db.GetData("user").AsObject.Dict.Keys);
		Assert.Equal("Slugger", S("/DB/user/nickname"));
	}

	/// <summary>
	/// Creates a named GameObject under parent and returns it so calls can be nested.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void CardDictionaryRowsCountOwnedAndCompleted()
	{
		// Two cards are owned in a1, which is marked complete; b1 has none owned. The totals 3, 2,
		// 1, 1, 2 are card count, owned, completed lines, claimed lines and lines.
		db.SetData("user/cardDic", JSONNode.Parse("""{"a1":["h00","h01"],"a1Complete":"true","b1":[]}"""));
		GameObject partition = new GameObject("partition"), line = new GameObject("line"), list = new GameObject("list");
		partition.AddComponent<BoxCollider>().size = new Vector3(1, 40, 1);
		Child(partition, "name").AddComponent<UILabel>();
		line.AddComponent<BoxCollider>().size = new Vector3(1, 100, 1);
		line.transform.localPosition = new Vector3(0, -40, 0);
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = Child(line, i.ToString());
			Child(slot, "off");
			if (i == 0)
				Child(slot, "name").AddComponent<UILabel>();
		}
		// Both start hidden so the assertions can see which row shows which one.
		Child(line, "clear_tag").SetActive(false);
		Child(line, "button_get").SetActive(false);
		Child(Child(line, "reward"), "reward_label").AddComponent<UILabel>();
		FsmFloat height = new FsmFloat("h");
		Run<FB2_MakeDicObject>(a =>
		{
			a.partition = partition; a.line = line; a.parent = list; a.dicJs = "/DB/cardDic"; a.baseOffset = -40; a.lineOffset = -100; a.storeTotalHeight = height;
			a.storeTotalCardJs = "/JS/total"; a.storeGetCardJs = "/JS/get"; a.storeCompleteJs = "/JS/complete"; a.storeGetCompleteJs = "/JS/claimed"; a.storeLineJs = "/JS/lines";
		});
		Assert.Equal("3 2 1 1 2", S("/JS/total") + " " + S("/JS/get") + " " + S("/JS/complete") + " " + S("/JS/claimed") + " " + S("/JS/lines"));
		Assert.Equal(280f, height.Value);
		// The templates are hidden after being cloned into the list.
		Assert.False(partition.activeSelf || line.activeSelf);
		Transform rookie = list.transform.GetChild(1), star = list.transform.GetChild(3);
		Assert.Equal("루키 카드", list.transform.GetChild(0).Find("name").GetComponent<UILabel>().text);
		Assert.Equal("Hong Gildong", rookie.Find("h00/name").GetComponent<UILabel>().text);
		Assert.False(rookie.Find("h01/off").gameObject.activeSelf);
		Assert.True(rookie.Find("clear_tag").gameObject.activeSelf);
		// Slots take the card ids as names, and a slot with no card, such as "2", is hidden.
		Assert.False(rookie.Find("2").gameObject.activeSelf);
		Assert.True(star.Find("h01/off").gameObject.activeSelf);
		Assert.False(star.Find("button_get").gameObject.activeSelf);
		Assert.Equal("200", star.Find("reward/reward_label").GetComponent<UILabel>().text);
		Assert.Equal(-140f, list.transform.GetChild(2).localPosition.y);
		Assert.Equal(-180f, star.localPosition.y);
	}
}
