/*
 * Rebuilds a JSON object or array in order of an integer field, writing the ordered result back to
 * the same key. Each entry gets a unique integer sort key, placed in a SortedDictionary whose
 * order then becomes the new order. Entries flagged by the jsKeyRecv field are ranked by the
 * jsKeyLastConnect field instead, in their own range of sort keys. The two helpers share tempT and
 * maxCount, so OnEnter resets tempT and sets maxCount before any sort key is made.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2")]
	public class JsFirstSort : FsmStateAction
	{
		[RequiredField]
		public FsmString jsKeyRecv;
		
		public FsmString jsKeyLastConnect;
		
		[RequiredField]
		public FsmString nodeJs;
		
		public FsmString keyJs;
		
		public eSort sort;
		
		/// <summary>
		/// Counts the sort keys handed out in this run; adding it after index * maxCount keeps
		/// equal field values distinct and in the order they were met.
		/// </summary>
		int tempT = 0;
		/// <summary>
		/// The number of entries in the node, used as the stride so that each field value gets its
		/// own block of maxCount sort keys.
		/// </summary>
		int maxCount = 0;
		
		public override void Reset()
		{
			jsKeyRecv = "recvPoint";
			jsKeyLastConnect = "lastConnectCounter";
			nodeJs = "/DB/user/characters";
			keyJs = "T";
			sort = eSort.ascending;
		}

		/// <summary>
		/// Example: with maxCount 3 and recv entries whose values are 1, 0 and 1 in that order, the
		/// sort keys are 3, 1 and 5, giving the order second, first, third.
		/// </summary>
		public int GetAscendingKeyIndex(int index, bool isRecv = false)
		{
			if (isRecv)
			{
				return index * maxCount + tempT++;
			}
			else
			{
				// The constant offset puts non-recv entries in a higher range than recv entries,
				// so recv entries come first while index * maxCount stays below it.
				return 1879048192 + (index * maxCount + tempT++);
			}
		}
		/// <summary>
		/// Subtracting from fixed tops reverses the ascending order; of two equal values, the one
		/// met first gets the larger sort key and therefore sorts later.
		/// </summary>
		public int GetDescendingKeyIndex(int index, bool isRecv = false)
		{
			if (isRecv)
			{
				return 1879048191 - (index * maxCount + tempT++);
			}
			else
			{
				return int.MaxValue - (index * maxCount + tempT++);
			}
		}

		public override void OnEnter()
		{
			tempT = 0;
			JSONNode node = JsonPlaymaker.GetJsonFromKey(nodeJs.Value, Fsm);
			// Set before any sort key is made, since both helpers multiply by it.
			maxCount = node.Count;
			string key = JsonPlaymaker.GetStringFromKey(keyJs.Value, Fsm);
			// JSON objects keep their keys and are rebuilt in sorted order; any other node type is
			// handled as an array of elements.
			if (node.GetType() == typeof(JSONClass))
			{
				JSONClass newT = new JSONClass();
				SortedDictionary<int, KeyValuePair<string, JSONNode>> ColorDic = new SortedDictionary<int, KeyValuePair<string, JSONNode>>();
				if (sort == eSort.ascending)
				{
					foreach (var cur in node.AsObject.Dict)
					{
						if (cur.Value[jsKeyRecv.Value].AsBool)
						{
							// SortedDictionary assignment replaces any entry with the same sort
							// key, but tempT makes each sort key unique within a run.
							ColorDic[GetAscendingKeyIndex(cur.Value[jsKeyLastConnect.Value].AsInt, true)] = cur;
						}
						else
						{
							ColorDic[GetAscendingKeyIndex(cur.Value[key].AsInt)] = cur;
						}
					}
				}
				else
				{
					foreach (var cur in node.AsObject.Dict)
					{
						if (cur.Value[jsKeyRecv.Value].AsBool)
						{
							// In the descending branch, recv entries still get ascending sort
							// keys, so they stay in ascending order below every non-recv entry.
							ColorDic[GetAscendingKeyIndex(cur.Value[jsKeyLastConnect.Value].AsInt, true)] = cur;
						}
						else
						{
							ColorDic[GetDescendingKeyIndex(cur.Value[key].AsInt)] = cur;
						}
					}
				}
				foreach (KeyValuePair<int, KeyValuePair<string, JSONNode>> item in ColorDic)
				{
					// Inserting into a new JSONClass in sorted order sets the order in which its
					// keys come out.
					newT[item.Value.Key] = item.Value.Value;
				}
				JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, newT);
			}
			else
			{
				JSONArray newT = new JSONArray();
				SortedDictionary<int, JSONNode> ColorDic = new SortedDictionary<int, JSONNode>();
				// This local holds node.Count, the same value already stored in the field, which
				// the helpers still read.
				int maxCount = node.Count;
				if (sort == eSort.ascending)
				{
					int i = -1;
					while (++i < maxCount)
					{
						ColorDic[GetAscendingKeyIndex(node[i][key].AsInt)] = node[i];
					}
				}
				else
				{
					int i = -1;
					while (++i < maxCount)
					{
						ColorDic[GetDescendingKeyIndex(node[i][key].AsInt)] = node[i];
					}
				}
				
				foreach (KeyValuePair<int, JSONNode> item in ColorDic)
				{
					newT.Add(item.Value);
				}
				// The sorted array replaces the original node at the same key.
				JsonPlaymaker.SetJsonFromKey(Fsm, nodeJs.Value, newT);
			}
			
			Finish();
		}

		public enum eSort
		{
			ascending,
			descending
		}
	}
}
