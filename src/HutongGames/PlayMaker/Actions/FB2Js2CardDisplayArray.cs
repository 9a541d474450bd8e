/*
 * Builds a keyed, sorted list of display cards from a collection of player entries. It walks
 * entries from startIndex up to the end index. Each entry is skipped if its key appears in the
 * exclusion value, or if it fails the where filter after being merged with its master-table row
 * and having its stats summed. Surviving entries get lv raised, stars and the table type, and are
 * collected under their original key. The list is then reordered by an integer field through a
 * SortedDictionary keyed by GetAscendingKeyIndex or GetDescendingKeyIndex, formatted, stored, and
 * counted.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2Js2CardDisplayArray : FsmStateAction
	{
		public enum eCardType {
			userCharacter,
			userBat,
			userCatcher,
			unknow
		}
		public eCardType cardType;
		public FsmString valueJs;
		/// <summary>
		/// Position in the source collection where scanning starts; entries before it are never
		/// considered.
		/// </summary>
		public FsmInt startIndex;
		public FsmString notIncludeJs;
		public FsmString whereJs;
		public FsmInt maxCount;

		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;

		public FsmBool isLvUp;

		public FsmBool doSort;
		public FsmString sortKeyJs;
		public enum eSort{
			ascending,
			descending
		}
		public eSort sort;

		public FsmString storeJs;

		[UIHint(UIHint.Variable)]
		public FsmInt storeCount;
		public FsmString storeCountJs;

		public override void Reset()
		{
			cardType = eCardType.userCharacter;
			valueJs = "/DB/";
			storeJs = "/JS/";
			whereJs = new FsmString(){ UseVariable = true };
			notIncludeJs = new FsmString(){ UseVariable = true };
			keys = null;
			formats = null;
			startIndex = 0;
			maxCount = new FsmInt(){ UseVariable = true };
			storeCount = new FsmInt(){ UseVariable = true };
			storeCountJs = new FsmString(){ UseVariable = true };
			isLvUp = true;
			doSort = false;
			sortKeyJs = "T";
			sort = eSort.ascending;
		}

		/// <summary>
		/// limitCount both caps the sort value and spaces sort keys apart, so each sort value gets
		/// its own block of keys that the tiebreak counter fills.
		/// </summary>
		private int limitCount = 1000;
		/// <summary>
		/// Running tiebreak counter added to every sort key so equal sort values still get distinct
		/// dictionary keys; it is reset before each sort.
		/// </summary>
		private int tempT;

		public override void OnEnter()
		{
			// Entries are later read by position, so both the index range and the output order
			// depend on this object's key order.
			JSONClass srcList = (JSONClass)JsonPlaymaker.GetJsonFromKey (valueJs.Value, Fsm);
			JSONClass cardListJs = new JSONClass ();
			JSONNode srcTable = null;
			string tableType = null;

			switch (cardType) {
			case eCardType.userCharacter:
				srcTable = Tables.instance.chaJson;
				tableType = "character";
				break;
			case eCardType.userBat:
				srcTable = Tables.instance.batJson;
				tableType = "bat";
				break;
			case eCardType.userCatcher:
				srcTable = Tables.instance.catcherJson;
				tableType = "catcher";
				break;
			case eCardType.unknow:
				// The table is chosen by substring of the resolved path, checked in order
				// characters, bats, catchers; with no match, srcTable stays null after the error
				// log.
				string valueStr = JsonPlaymaker.CheckValueString (valueJs.Value, Fsm);
				if ( valueStr.Contains ("characters") ) {
					srcTable = Tables.instance.chaJson;
					tableType = "character";
				}else if ( valueStr.Contains ("bats") ) {
					srcTable = Tables.instance.batJson;
					tableType = "bat";
				}else if ( valueStr.Contains ("catchers") ) {
					srcTable = Tables.instance.catcherJson;
					tableType = "catcher";
				}else{
					Debug.LogError ("FB2Js2CardDisplayArray:unknow" );
				}
				break;
			}

			//除外
			JSONNode notIncludeNode = null;
			// The exclusion value is tried as a JSON node first, then as a string from the same
			// path.
			if ( !string.IsNullOrEmpty (notIncludeJs.Value)) {
				notIncludeNode = JsonPlaymaker.GetJsonFromKey( notIncludeJs.Value, Fsm );
				if (notIncludeNode == null) {
					notIncludeNode = JsonPlaymaker.GetStringFromKey( notIncludeJs.Value, Fsm );
				}
			}

			//所定の条件をクリアしているなら
			JSONClass whereNode = whereJs.IsNone? null :  JsonPlaymaker.GetJsonFromKey( whereJs.Value, Fsm ).AsObject;

			int cardCounter = 0;
			// max is an end index, not a count of results, and the loop runs from startIndex to
			// it. A maxCount larger than the list size stops at the list's end.
			int max = maxCount.IsNone? srcList.Count : Mathf.Min(maxCount.Value, srcList.Count);
			for (int i = startIndex.Value; i < max; i++) {

				//除外されていないか
				if (notIncludeNode != null) {
					// Exclusion matches the entry's key in the collection, not its "id".
					string includeKey = srcList.GetKey (i);
					if (DMData.FindValue (includeKey, notIncludeNode) == true) {
						continue;
					}
				}

				JSONClass src = srcList[i].AsObject;

				JSONClass srcCardType = new JSONClass ();
				foreach (KeyValuePair<string,JSONNode> p in src.AsObject.Dict) {
					srcCardType [p.Key] = p.Value;
				}

				JSONClass srcReftab = srcTable[src ["id"].Value].AsObject;
				foreach (KeyValuePair<string,JSONNode> p in srcReftab.AsObject.Dict) {
					srcCardType [p.Key] = p.Value;
				}

				// Stats are summed before the where filter, so conditions see summed stats and the
				// lv value before it is raised.
				if (src.ContainsKey ("stat")) {
					srcCardType ["stat"] = new JSONArray ();
					for (int statCounter = -1; ++statCounter < 4;) {
						srcCardType ["stat"] [statCounter].AsInt = src ["stat"] [statCounter].AsInt + srcReftab ["stat"] [statCounter].AsInt;
					}
				}

				//条件に当てはまっていないなら
				if ( whereNode != null && !Tables.instance.WhereIs(srcCardType,whereNode) ){
					continue;
				}

				if (isLvUp.Value && srcCardType.ContainsKey ("lv")) {
					srcCardType ["lv"] = (srcCardType ["lv"].AsInt + 1).ToString ();
				}

				//星数
				if (srcCardType.ContainsKey ("grade")) {
					JSONClass starDic = new JSONClass ();
					int iMax = srcCardType ["grade"].AsInt;
					int cnt = 0;
					for (; cnt < iMax; cnt++) {
						starDic [cnt.ToString ()] = "true";
					}
					for (; cnt < 5; cnt++) {
						starDic [cnt.ToString ()] = "false";
					}
					srcCardType ["stars"] = starDic;
				}

				//ここでタイプ格納
				srcCardType ["table"] = tableType;

				//なら格納して1追加
				cardListJs [srcList.GetKey (i)] = srcCardType;
				// Counts only entries that passed both filters; excluded and filtered entries do
				// not count.
				cardCounter++;
			}
				
			//ソート
			tempT = 0;
			// sortKeyJs resolves to the field name whose integer value orders the cards; the
			// default is "T".
			string sortKey = JsonPlaymaker.GetStringFromKey (sortKeyJs.Value, Fsm);
			JSONClass TempDic = new JSONClass ();
			SortedDictionary<int,KeyValuePair<string,JSONNode>> newCardDic = new SortedDictionary<int, KeyValuePair<string, JSONNode>> ();
			if (sort == eSort.ascending) {
				foreach (KeyValuePair<string,JSONNode> p in cardListJs.AsObject.Dict) {
					newCardDic [GetAscendingKeyIndex (p.Value [sortKey].AsInt)] = p;
				}
			} else {
				foreach (KeyValuePair<string,JSONNode> p in cardListJs.AsObject.Dict) {
					newCardDic [GetDescendingKeyIndex (p.Value [sortKey].AsInt)] = p;
				}
			}
			// SortedDictionary iterates in ascending key order, so TempDic receives cards in
			// sorted order under their original keys.
			foreach (KeyValuePair<int,KeyValuePair<string,JSONNode>> p in newCardDic) {
				TempDic [p.Value.Key] = p.Value.Value;
			}

			// Formatting runs after sorting, so sort values are read before CardFormats turns them
			// into strings; non-object entries are skipped.
			for (int i = -1; ++i < TempDic.Count;) {
				if (TempDic [i] is JSONClass) {
					JSONClass card = TempDic [i] as JSONClass;
					FB2ID2CardDisplay.CardFormats (card, keys, formats);
				}
			}

			JsonPlaymaker.SetJsonFromKey (Fsm, storeJs.Value, TempDic);

			//カード数格納
			if (!storeCount.IsNone) {
				storeCount.Value = cardCounter;
			}
			if (!storeCountJs.IsNone) {
				JsonPlaymaker.SetStringFromKey (Fsm, storeCountJs.Value, cardCounter.ToString ());
			}

			Finish ();
		}

		/// <summary>
		/// Example: sort values 3, 1, 3 with tempT starting at 0 give keys 3000, 1001, 3002,
		/// ordering the items as 1, then the first 3, then the second 3.
		/// </summary>
		public int GetAscendingKeyIndex ( int index ) {
			if (index > limitCount) {
				index = limitCount;
			}
			return index * limitCount + tempT++;
		}
		/// <summary>
		/// Subtracting from int.MaxValue reverses the order: values 2 and 5 give MaxValue-2000 and
		/// MaxValue-5001, so 5 comes first, and among equal values the later entry comes first.
		/// </summary>
		public int GetDescendingKeyIndex ( int index ) {
			if (index > limitCount) {
				index = limitCount;
			}
			return int.MaxValue - (index * limitCount + tempT++);
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove (Fsm);
		}
	}
}
