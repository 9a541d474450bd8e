/*
 * Fills each direct child of the target from the JSON member named after it. It recurses by name
 * through children that have children of their own and writes leaves with
 * NguiSerialize.SerialzeWiget.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSerializeList.")]
	[ActionCategory("NGUI")]
	public class NguiSerializeArray : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject gameObject;

		[RequiredField]
		public FsmString jsName;

		public override void Reset()
		{
			gameObject = null;
			jsName = "/JS/";
		}

		public override void OnEnter()
		{
			JSONNode json = JsonPlaymaker.GetJsonFromKey(jsName.Value, Fsm);
			if (json == null) { Debug.Log("json in null"); Finish(); return; }

			foreach (Transform child in gameObject.Value.transform)
			{
				Serialize(child, json[child.name]);
			}
			Finish();
		}

		private void Serialize(Transform tm, JSONNode json)
		{
			if (json == null) { return; }
			// Unlike NguiSerialize, the branch is chosen by the transform rather than the JSON,
			// and an object with children is skipped unless its JSON is an object.
			if (tm.childCount > 0)
			{
				var jsonChilds = json.AsObject;
				if (jsonChilds == null) { return; }
				foreach (Transform child in tm)
				{
					string name = child.name;
					if (jsonChilds.ContainsKey(name))
					{
						Serialize(child, jsonChilds[name]);
					}
				}
			}
			else
			{
				NguiSerialize.SerialzeWiget(tm.gameObject, json.Value);
			}
		}
	}
}
