/*
 * Writes one looked-up JSON string into each listed object through NguiSerialize.SerialzeWiget.
 * wigets[i] pairs with jsNames[i], and an entry missing its object or key is skipped.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSerializeList.")]
	[ActionCategory("NGUI")]
	public class NguiSerializeList : FsmStateAction
	{
		[CompoundArray("Serialize List", "Ngui Wiget", "JS Name")]
		public FsmGameObject[] wigets;

		public FsmString[] jsNames;

		public override void Reset()
		{
			wigets = new FsmGameObject[1];
			jsNames = new FsmString[1];
		}

		public override void OnEnter()
		{
			int max = wigets.Length;
			int i = -1;
			while (++i < max)
			{
				GameObject go = wigets[i].Value;
				string key = jsNames[i].Value;
				if (null == go) { continue; }
				if (jsNames[i].Value == null) { continue; }
				// The string decides the effect, so "true" sets a toggle or shows the object,
				// while other text goes to a label.
				NguiSerialize.SerialzeWiget(go, JsonPlaymaker.GetStringFromKey(key, Fsm));
			}
			Finish();
		}
	}
}
