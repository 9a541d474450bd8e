/*
 * Evaluates a condition stored as JSON and sends one of two events. OnUpdate resolves the
 * condition node from whereJs and resolves its "key" path to one value or an array of values. It
 * then asks Where whether any key matches any element of the "value" array. A missing condition
 * counts as true. OnEnter runs one evaluation and finishes unless everyFrame keeps it polling.
 */
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	public class FB2MissionWhereTest : FsmStateAction
	{
		[RequiredField]
		[Tooltip ("The Bool variable to test.")]
		public FsmString whereJs;
		
		[Tooltip ("Event to send if the Bool variable is True.")]
		public FsmEvent isTrue;
		
		[Tooltip ("Event to send if the Bool variable is False.")]
		public FsmEvent isFalse;
		
		[Tooltip ("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		public override void Reset ()
		{
			whereJs = "/JS/";
			isTrue = null;
			isFalse = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			OnUpdate();
			
			if (!everyFrame)
				Finish();
		}
		
		/// <summary>
		/// The type of the key decides the test. "true"/"false" and integer keys are parsed, and
		/// any other key is compared as a string. Only the integer branch reads where, and an
		/// unknown where gives false. Example: key "5", values ["3","8"], "greateThen" is true
		/// because 5 &gt; 3.
		/// </summary>
		bool Where (string key, JSONArray array, string where)
		{
			int max = array.Count;
			bool num;
			
			if (bool.TryParse (key, out num)) {
				for (int i = -1; ++i < max;) {
					if (bool.Parse(array[i].Value) == num)
						return true;
				}
				return false;
			}
			
			int keyNum;
			
			if (int.TryParse (key, out keyNum)) {
				for (int i = -1; ++i < max;) {
					int num2 = int.Parse(array[i].Value);
					if (where == "equal") {
						if (keyNum == num2) 
							return true;
					}
					else if (where == "greateThen") {
						if (keyNum > num2)
							return true;
					}
					else if (where == "lessThen") {
						if (keyNum < num2)
							return true;
					}
					else if (where == "greateEqualThen") {
						if (keyNum >= num2)
							return true;
					}
					else if (where == "lessEqualThen") {
						if (keyNum <= num2)
							return true;
					}
				}
				return false;
			}
			
			for (int i = -1; ++i < max;) {
				if (array[i].Value == key)
					return true;
			}
			
			return false;
		}
		
		// Code that runs on every frame.
		public override void OnUpdate()
		{
			bool b = false;
			JSONNode whereJson = whereJs.Value.GetJsonFromKey (Fsm);
			if (whereJson == null) {
				b = true;
			}
			else {
				JSONArray valueArray = whereJson["value"].AsArray;
				string where = whereJson["where"].Value;
				JSONNode keyJson = whereJson["key"].Value.GetJsonFromKey (Fsm);
				JSONArray keyArray = keyJson as JSONArray;
				// One passing array key is enough. An empty key array leaves b false.
				if (keyArray != null) {
					int ksize = keyArray.Count;
					for (int k = -1; ++k < ksize;) {
						string key = keyArray[k].Value;
						b = Where(key, valueArray, where);
						if (b)
							break;
					}
				}
				else {
					string key = keyJson == null ? string.Empty : keyJson.Value;
					b = Where(key, valueArray, where);
				}
			}
			Fsm.Event(b ? isTrue : isFalse);
		}
	}
}
