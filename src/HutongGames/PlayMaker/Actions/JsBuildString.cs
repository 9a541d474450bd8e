/*
 * Concatenates the values found under several JsonPlaymaker keys, appending the separator after
 * each one. It stores the combined text under storeResultJs and, if one is assigned, in a plain
 * FSM string variable. OnExit removes the owning FSM from JsonPlaymaker.jsonList once a build has
 * recorded it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Builds a String from other Strings.")]
	public class JsBuildString : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Array of Strings to combine.")]
		public FsmString[] jsValues;
		
		[Tooltip("Separator to insert between each String. E.g. space character.")]
		public FsmString separator;

		public FsmString storeResultJs;
		
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the final String in a variable.")]
		public FsmString storeResult;
		
		[Tooltip("Repeat every frame while the state is active.")]
		public bool everyFrame;
		
		/// <summary>
		/// Holds the last built string; it is cleared at the start of each build, so results never
		/// carry over between frames.
		/// </summary>
		string result;
		/// <summary>
		/// Set by the first build; OnExit only touches jsonList when this is non-null, and then
		/// resets it.
		/// </summary>
		Fsm instID;
		
		public override void Reset()
		{
			jsValues = new FsmString[3];
			separator = null;
			storeResult = null;
			storeResultJs = string.Empty;
			everyFrame = false;
			instID = null;
		}

		public override void OnEnter()
		{
			DoBuildString();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnExit()
		{
			if (instID != null)
			{
				JsonPlaymaker.jsonList.Remove(instID);
			}
			instID = null;
		}

		public override void OnUpdate()
		{
			DoBuildString();
		}
		
		void DoBuildString()
		{
			result = string.Empty;
			instID = Fsm;
			int i = -1;
			while (++i < jsValues.Length)
			{
				result += JsonPlaymaker.GetStringFromKey(jsValues[i].Value, instID);
                // The separator follows every value, including the last: values "a" and "b" with
                // "-" give "a-b-".
                result += separator.Value;
			}
			JsonPlaymaker.SetStringFromKey(instID, storeResultJs.Value, result);
			if (storeResult != null) storeResult.Value = result;
		}
	}
}
