/*
 * Reads one element of the array at arrayJs as a string and writes it to the storeJs path and,
 * when set, to the store variable, once or every frame.
 */
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class JsArrayGetValue : FsmStateAction
	{
		[RequiredField]
		public FsmString arrayJs;

		[RequiredField]
		public FsmInt index;

		public FsmString storeJs;

		public FsmString store;

		public bool everyFrame;

		public override void Reset()
		{
			arrayJs = null;
			index = 0;
			storeJs = "/JS/";
			store = new FsmString() { UseVariable = true };

			everyFrame = false;
		}

		public override void OnEnter()
		{
			OnUpdate();
			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			// The array is looked up again on every update, so changes made to it between frames
			// are seen.
			var jsArray = JsonPlaymaker.GetJsonFromKey(arrayJs.Value, this.Fsm).AsArray;

			string str = jsArray[index.Value].Value;

			JsonPlaymaker.SetStringFromKey(this.Fsm, storeJs.Value, str);
			if (!store.IsNone) store.Value = str;
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(this.Fsm);
		}
	}
}
