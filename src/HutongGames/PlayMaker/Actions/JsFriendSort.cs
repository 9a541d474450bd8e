/*
 * Reorders the children of the JSON node at nodeJs and writes the reordered copy back to the same
 * key. Each child gets an integer sort key from GetKeyIndex, built from a flag field and an int
 * field. Children are placed in a SortedDictionary, so the output follows ascending key order. An
 * object node keeps its child keys, while any other node is rebuilt as an array.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	public class JsFriendSort : FsmStateAction
	{
		/// <summary>
		/// Spacing factor between field values. Keys grow by maxCount per unit of the field, and
		/// tempT adds a per-call offset inside that gap.
		/// </summary>
		private int maxCount = 100;
		[RequiredField]
		public FsmString jsKeyRecv;
		public FsmString jsKeyLastConnect;
		[RequiredField]
		public FsmString nodeJs;
		public FsmString keyJs;
		public override void Reset()
		{
			jsKeyRecv = "recvPoint";
			jsKeyLastConnect = "lastConnectCounter";
			nodeJs = "/DB/user/characters";
			keyJs = "sendTime";
		}


		int tempT;
		/// <summary>
		/// Result is band offset plus index*maxCount plus a running counter. For example, index 5
		/// with tempT at 3 in the canSend band gives 0x38000000 + 503. isRecv has priority over
		/// canSend.
		/// </summary>
		public int GetKeyIndex(int index, bool canSend = false, bool isRecv = false)
		{
			if(isRecv)
				return index*maxCount+tempT++;

			if(canSend)
				return 0x38000000+index*maxCount+tempT++;
			
			return 0x70000000+index*maxCount+tempT++;
		}
		
		public override void OnEnter()
		{
			// Resets the counter so the offsets added during this sort start again from 0.
			tempT = 0;

			DMSimpleJSON.JSONNode jFriends = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm);
			string sKey = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
			// A missing node has nothing to sort.
			if(jFriends == null)
			{
				Finish();
				return;
			}
			
			int tempMulti = 0;
			// Exact type test: only JSONClass keeps named keys, and every other node type goes
			// through the indexed branch.
			if(jFriends.GetType() == typeof(DMSimpleJSON.JSONClass))
			{
				DMSimpleJSON.JSONClass jsonOut = new DMSimpleJSON.JSONClass();
				System.Collections.Generic.SortedDictionary<int,System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode> > sortDic = 
					new System.Collections.Generic.SortedDictionary<int, System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode> >();

				foreach(System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode> user in jFriends.AsObject.Dict)
				{
					if(user.Value[jsKeyRecv.Value].AsBool)
					{
						// sortDic is written by assignment, so an entry whose computed key repeats
						// an earlier one replaces it, and the earlier child is left out of the
						// output.
						sortDic[GetKeyIndex(user.Value[jsKeyLastConnect.Value].AsInt, false, true)] = user;
					}
					else if(user.Value[sKey].AsInt == 0)
					{
						tempMulti = GetKeyIndex(user.Value[jsKeyLastConnect.Value].AsInt, true);
						sortDic[tempMulti] = user;
					}
					else
					{
						// Entries with a nonzero sKey field use the highest band and sort by that
						// field.
						tempMulti = GetKeyIndex(user.Value[sKey].AsInt);
						sortDic[tempMulti] = user;
					}
				}
				// Output order is ascending sort key, and each child is stored under its original
				// object key.
				foreach(System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.KeyValuePair<string, DMSimpleJSON.JSONNode>> kvp in sortDic)
				{
					jsonOut[kvp.Value.Key] = kvp.Value.Value;
				}
				
				JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, jsonOut);
			}
			else
			{
				// The array branch uses only two bands: flagged entries go in the middle band by
				// last-connect value, and all others go in the top band by the sKey field.
				DMSimpleJSON.JSONArray jsonOut = new DMSimpleJSON.JSONArray();
				System.Collections.Generic.SortedDictionary<int,DMSimpleJSON.JSONNode> sortDic =
					new System.Collections.Generic.SortedDictionary<int, DMSimpleJSON.JSONNode>();
				
				int t=jFriends.Count;
				for(int i = 0; i<t; i++)
				{
					if(jFriends[i][jsKeyRecv.Value].AsBool)
					{
						sortDic[GetKeyIndex(jFriends[i][jsKeyLastConnect.Value].AsInt, true)] = jFriends[i];
					}
					else
					{
						sortDic[GetKeyIndex(jFriends[i][sKey].AsInt)] = jFriends[i];
					}
				}
				foreach(System.Collections.Generic.KeyValuePair<int, DMSimpleJSON.JSONNode> kvp in sortDic)
				{
					jsonOut.Add(kvp.Value);
				}
				
				JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, jsonOut);
			}
			
			
			Finish();
		}
	}
}
