/*
 * Four PlayMaker actions build a string with string.Format from arguments fetched through
 * JsonPlaymaker, then write it to the key in storeResultJs and, if set, to storeResult. OnEnter
 * sizes objectArray to jsValues and formats once. If everyFrame is set, OnUpdate formats again
 * each frame; otherwise the action finishes at once. The variants differ only in how argument i is
 * produced: a plain key lookup, a per-entry pattern feeding a second lookup, or a type selector
 * that can parse numbers or read FSM variables by name. With storeGetJs on, the formatted text is
 * treated as a key and resolved a second time.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Argument i is whatever JsonPlaymaker.GetStringFromKey returns for jsValues[i], so {0}
	/// receives the value found at the first key.
	/// </summary>
	[ActionCategory("FB2")]
	[Tooltip("Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable.")]
	public class JsFormatString : FsmStateAction
	{
		[RequiredField]
		[Tooltip("E.g. Hello {0} and {1}\n" +
		         "With 2 variables that replace {0} and {1}\nSee C# string.Format docs.")]
		public FsmString format;
		[Tooltip("Variables to use for each formatting item.")]
		public FsmString[] jsValues;
		/// <summary>
		/// When true, the formatted text is used as a key, and the node it names is stored instead
		/// of the text itself.
		/// </summary>
		public FsmBool storeGetJs;
		/// <summary>
		/// Key that receives the result, either as a string or as a whole JSON node.
		/// </summary>
		public FsmString storeResultJs;
		[UIHint(UIHint.Variable)]
		public FsmString storeResult;
		[Tooltip("Repeat every frame. This is useful if the variables are changing.")]
		public bool everyFrame;

		public override void Reset()
		{
			format = "/DB/";
			jsValues = null;
			storeResultJs = string.Empty;
			storeResult = null;
			everyFrame = false;
			storeGetJs = false;
		}
		
		/// <summary>
		/// Kept across frames so OnUpdate can reuse it. Only OnEnter allocates it, so
		/// DoFormatString depends on OnEnter having run first.
		/// </summary>
		private object[] objectArray;
		public override void OnEnter()
		{
			// jsValues must be assigned, since Reset leaves it null and its Length is read here.
			objectArray = new object[jsValues.Length];
			DoFormatString();
			
			// Without everyFrame the action formats once and finishes; with it, OnUpdate keeps
			// refreshing the result until the state exits.
			if (!everyFrame)
			{
				Finish();
			}
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
		public override void OnUpdate()
		{
			DoFormatString();
		}
		
		void DoFormatString()
		{
			// Arguments are fetched again on every call, so changes to the keyed values show up in
			// the next frame's result.
			for(int i = 0;i<jsValues.Length;i++)
			{
				objectArray[i] = JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm);
			}
			
			try
			{
				// The format text goes through CheckValueString first, and string.Format sees that
				// return value rather than format.Value itself.
				string str = JsonPlaymaker.CheckValueString(format.Value,Fsm);
				// Example: "Hello {0} and {1}" with lookups "red" and "blue" gives "Hello red and
				// blue". A {2} here would exceed objectArray and raise FormatException, which is
				// caught below.
				string returnS = string.Format(str, objectArray);
				if(storeGetJs.Value)
				{
					// A null lookup is replaced by an empty JSONData, so the type test below
					// always has a node to inspect.
					DMSimpleJSON.JSONNode rReturn = JsonPlaymaker.GetJsonFromKey(returnS, Fsm);
					if(rReturn == null)
						rReturn = new DMSimpleJSON.JSONData(string.Empty);
					
					// This is an exact type test. A JSONData leaf is stored as a string and its
					// Value also becomes returnS. Any other node is stored whole, and returnS
					// keeps the formatted key text.
					if(rReturn.GetType() == typeof(DMSimpleJSON.JSONData))
					{
						returnS = rReturn.Value;
						JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, rReturn.Value);
					}
					else
					{
						JsonPlaymaker.SetJsonFromKey(Fsm, storeResultJs.Value, rReturn);
					}
				}
				else
				{
					JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, returnS);
				}
				
				// Reset sets storeResult to null, so writing to the plain variable is optional.
				if(storeResult != null)
				{
					storeResult.Value = returnS;
				}
			}
			catch (System.FormatException ex)
			{
				// Only a FormatException is handled here. It is logged, and Finish stops any
				// further per-frame updates.
				LogError(ex.Message);
				Finish();
			}
		}
	}
	
	/// <summary>
	/// Each argument takes two lookups: the value at jsValues[i] is inserted into the pattern
	/// formatValues[i], and the resulting text is looked up again as a key.
	/// </summary>
	[Tooltip("Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable.")]
	[ActionCategory("FB2")]
	public class JsFormatStringEx : FsmStateAction
	{
		[RequiredField]
		[Tooltip("E.g. Hello {0} and {1}\n" +
		         "With 2 variables that replace {0} and {1}\nSee C# string.Format docs.")]
		public FsmString format;
		/// <summary>
		/// The loop indexes this array with the same i as jsValues, so it needs at least as many
		/// entries.
		/// </summary>
		[CompoundArray("Js Values", "Format", "Js Value")]
		public FsmString[] formatValues;
		
		public FsmString[] jsValues;
		public FsmBool storeGetJs;
		public FsmString storeResultJs;
		[UIHint(UIHint.Variable)]
		public FsmString storeResult;
		[Tooltip("Repeat every frame. This is useful if the variables are changing.")]
		public bool everyFrame;

		public override void Reset()
		{
			format = "/DB/";
			
			formatValues = null;
			jsValues = null;
			storeResultJs = string.Empty;
			everyFrame = false;
			storeGetJs = false;
			storeResult = null;
		}
		
		/// <summary>
		/// This is a string[]. Array covariance lets it pass as object[] to string.Format, so each
		/// string fills one format item.
		/// </summary>
		private string[] objectArray;
		public override void OnEnter()
		{
			objectArray = new string[jsValues.Length];
			DoFormatString();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
		public override void OnUpdate()
		{
			DoFormatString();
		}
		
		void DoFormatString()
		{
			for(int i = 0;i<jsValues.Length;i++)
			{
				// Example: pattern "/DB/items/{0}" and a jsValues lookup of "3" give the key
				// "/DB/items/3", and the value found there becomes argument i.
				objectArray[i] = JsonPlaymaker.GetStringFromKey(string.Format(formatValues[i].Value,
																			 JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm)),
																			 Fsm);
			}
			
			// There is no try/catch in this variant, so a FormatException from either Format call
			// propagates out of DoFormatString.
			string str = JsonPlaymaker.CheckValueString(format.Value,Fsm);
			string returnS = string.Format(	str, objectArray);
			if(storeGetJs.Value)
			{
				DMSimpleJSON.JSONNode rReturn = JsonPlaymaker.GetJsonFromKey(returnS, Fsm);
				if(rReturn == null)
					rReturn = new DMSimpleJSON.JSONData(string.Empty);
				
				if(rReturn.GetType() == typeof(DMSimpleJSON.JSONData))
				{
					returnS = rReturn.Value;
					JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, rReturn.Value);
				}
				else
				{
					JsonPlaymaker.SetJsonFromKey(Fsm, storeResultJs.Value, rReturn);
				}
			}
			else
			{
				JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, returnS);
			}
			
			if(storeResult != null)
			{
				storeResult.Value = returnS;
			}
		}
	}
	
	[ActionCategory("FB2")]
	[Tooltip("Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable.")]
	public class JsFormatStringType : FsmStateAction
	{
		/// <summary>
		/// Float and Int parse the looked-up text with DMData. The GetFsm members read an FSM
		/// variable whose name is the raw jsValues text. String and any other value use the
		/// looked-up text unchanged.
		/// </summary>
		public enum varType
		{
			Float,
			Int,
			String,
			GetFsmFloat,
			GetFsmInt,
			GetFsmString
		}
		
		[Tooltip("E.g. Hello {0} and {1}\n" +
		         "With 2 variables that replace {0} and {1}\nSee C# string.Format docs.")]
		[RequiredField]
		public FsmString format;
		[Tooltip("Variables to use for each formatting item.")]
		[CompoundArray("Values", "Type", "Value")]
		public varType[] jsTypes;
		public FsmString[] jsValues;
		public FsmBool storeGetJs;
		public FsmString storeResultJs;
		[Tooltip("Store the formatted result in a string variable.")]
		[UIHint(UIHint.Variable)]
		public FsmString storeResult;
		[Tooltip("Repeat every frame. This is useful if the variables are changing.")]
		public bool everyFrame;

		public override void Reset()
		{
			format = "/DB/";
			jsTypes = null;
			jsValues = null;
			storeResultJs = string.Empty;
			storeResult = null;
			everyFrame = false;
			storeGetJs = false;
		}
		
		private object[] objectArray;
		public override void OnEnter()
		{
			objectArray = new object[jsValues.Length];
			DoFormatString();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
		public override void OnUpdate()
		{
			DoFormatString();
		}
		
		void DoFormatString()
		{
			for(int i = 0;i<jsValues.Length;i++)
			{
				// Numeric arguments are boxed as numbers, so format items can carry numeric
				// specifiers. For example, "{0:D3}" with a GetFsmInt value of 7 gives "007".
				switch(jsTypes[i])
				{
				case varType.Float:
					objectArray[i] = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm));
					break;
				case varType.Int:
					objectArray[i] = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm));
					break;
				case varType.GetFsmFloat:
					// Here jsValues[i] is used directly as an FSM variable name and is not passed
					// through GetStringFromKey.
					objectArray[i] = Fsm.GetFsmFloat(jsValues[i].Value).Value;
					break;
				case varType.GetFsmInt:
					objectArray[i] = Fsm.GetFsmInt(jsValues[i].Value).Value;
					break;
				case varType.GetFsmString:
					objectArray[i] = Fsm.GetFsmString(jsValues[i].Value).Value;
					break;
				default:
					objectArray[i] = JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm);
					break;
				}
			}
			
			// Only formatting and storing are guarded; exceptions thrown while converting
			// arguments above are not caught.
			try
			{
				string str = JsonPlaymaker.CheckValueString(format.Value,Fsm);
				string returnS = string.Format(str, objectArray);
				if(storeGetJs.Value)
				{
					DMSimpleJSON.JSONNode rReturn = JsonPlaymaker.GetJsonFromKey(returnS, Fsm);
					if(rReturn == null)
						rReturn = new DMSimpleJSON.JSONData(string.Empty);
					
					if(rReturn.GetType() == typeof(DMSimpleJSON.JSONData))
					{
						returnS = rReturn.Value;
						JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, rReturn.Value);
					}
					else
					{
						JsonPlaymaker.SetJsonFromKey(Fsm, storeResultJs.Value, rReturn);
					}
				}
				else
				{
					JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, returnS);
				}
				
				if(storeResult != null)
				{
					storeResult.Value = returnS;
				}
			}
			catch (System.FormatException ex)
			{
				LogError(ex.Message);
				Finish();
			}
		}
	}
	
	/// <summary>
	/// Works like JsFormatStringType, but the type is chosen by text. Each jsTypes entry is
	/// compared exactly and case-sensitively with the listed names.
	/// </summary>
	[Tooltip("Replaces each format item in a specified string with the text equivalent of variable's value. Stores the result in a string variable.")]
	[ActionCategory("FB2")]
	public class JsFormatStringTypeFixed : FsmStateAction
	{
		[RequiredField]
		[Tooltip("E.g. Hello {0} and {1}\n" +
		         "With 2 variables that replace {0} and {1}\nSee C# string.Format docs.")]
		public FsmString format;
		[Tooltip("Variables to use for each formatting item.")]
		[CompoundArray("Values", "Type", "Value")]
		public string[] jsTypes;
		public FsmString[] jsValues;
		public FsmBool storeGetJs;
		public FsmString storeResultJs;
		[Tooltip("Store the formatted result in a string variable.")]
		[UIHint(UIHint.Variable)]
		public FsmString storeResult;
		[Tooltip("Repeat every frame. This is useful if the variables are changing.")]
		public bool everyFrame;

		public override void Reset()
		{
			format = "/DB/";
			jsTypes = null;
			jsValues = null;
			storeResultJs = string.Empty;
			storeResult = null;
			everyFrame = false;
			storeGetJs = false;
		}
		
		private object[] objectArray;
		public override void OnEnter()
		{
			objectArray = new object[jsValues.Length];
			DoFormatString();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
		public override void OnUpdate()
		{
			DoFormatString();
		}
		
		void DoFormatString()
		{
			for(int i = 0;i<jsValues.Length;i++)
			{
				// Any text not matched below, including "String" or "float" in lower case, falls
				// through to a plain key lookup.
				if(jsTypes[i] == "Float")
				{
					objectArray[i] = DMData.toFloat(JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm));
				}
				else if(jsTypes[i] == "Int")
				{
					objectArray[i] = DMData.toInt(JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm));
				}
				else if(jsTypes[i] == "GetFsmFloat")
				{
					objectArray[i] = Fsm.GetFsmFloat(jsValues[i].Value).Value;
				}
				else if(jsTypes[i] == "GetFsmInt")
				{
					objectArray[i] = Fsm.GetFsmInt(jsValues[i].Value).Value;
				}
				else if(jsTypes[i] == "GetFsmString")
				{
					objectArray[i] = Fsm.GetFsmString(jsValues[i].Value).Value;
				}
				else
				{
					objectArray[i] = JsonPlaymaker.GetStringFromKey(jsValues[i].Value, Fsm);
				}
			}
			
			try
			{
				string str = JsonPlaymaker.CheckValueString(format.Value,Fsm);
				string returnS = string.Format(str, objectArray);
				if(storeGetJs.Value)
				{
					DMSimpleJSON.JSONNode rReturn = JsonPlaymaker.GetJsonFromKey(returnS, Fsm);
					if(rReturn == null)
						rReturn = new DMSimpleJSON.JSONData(string.Empty);
					
					if(rReturn.GetType() == typeof(DMSimpleJSON.JSONData))
					{
						returnS = rReturn.Value;
						JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, rReturn.Value);
					}
					else
					{
						JsonPlaymaker.SetJsonFromKey(Fsm, storeResultJs.Value, rReturn);
					}
				}
				else
				{
					JsonPlaymaker.SetStringFromKey(Fsm, storeResultJs.Value, returnS);
				}
				
				if(storeResult != null)
				{
					storeResult.Value = returnS;
				}
			}
			catch (System.FormatException ex)
			{
				LogError(ex.Message);
				Finish();
			}
		}
	}
}
