/*
 * Replaces string values in the JSON at desJs with entries looked up in the object at srcJs. The
 * mode depends on whether userKeyJs resolves to a key.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2/Game")]
	public class FB2_ReplaceFromFindKey : FsmStateAction
	{
		public FsmString srcJs;
		public FsmString desJs;
		public FsmString userKeyJs;
		public FB2_ReplaceFromFindKey ()
		{
		}

		public override void Reset ()
		{
			this.srcJs = "/DB/";
			this.desJs = "/DB/";
			this.userKeyJs = new FsmString{ UseVariable = true };
		}
		
		public override void OnEnter ()
		{
			string userKey = JsonPlaymaker.GetStringFromKey( userKeyJs.Value, this.Fsm );
			if( string.IsNullOrEmpty(userKey) ) {
				ReplaceFindKey( JsonPlaymaker.GetJsonFromKey( desJs.Value, this.Fsm ), JsonPlaymaker.GetJsonFromKey( srcJs.Value, this.Fsm ).AsObject );
			}else{
				ReplaceFindKey( JsonPlaymaker.GetJsonFromKey( desJs.Value, this.Fsm ), userKey, JsonPlaymaker.GetJsonFromKey( srcJs.Value, this.Fsm ).AsObject );
			}
			Finish();
		}

		/// <summary>
		/// Walks des by index and recurses into every non-leaf node. Each leaf whose text is a key
		/// in src is replaced by src's node. For des ["a",["b"]] and src {"a":X}, the result is
		/// [X,["b"]].
		/// </summary>
		private void ReplaceFindKey( JSONNode des, JSONClass src )
		{
			int max = des.Count;
			int i = -1;
			JSONNode val;
			while( ++i < max ) {
				if( des[i].GetType() != typeof( JSONData ) ) {
					ReplaceFindKey( des[i], src );
					continue;
				}
				val = des[i];
				if( src.ContainsKey( val.Value ) ) {
					des[i] = src[ val.Value ];
				}
			}
		}
		/// <summary>
		/// Only objects are walked, so arrays and everything inside them are left unchanged. A leaf
		/// changes only if its key equals key. It takes the string value of the src entry named by
		/// its old text, not the node.
		/// </summary>
		private void ReplaceFindKey( JSONNode des, string key, JSONClass src )
		{
			if( des.GetType() == typeof( JSONClass ) ) {
				foreach( KeyValuePair< string, JSONNode > kv in des.AsObject.Dict ) {
					if( kv.Value.GetType() != typeof( JSONData ) ) {
						ReplaceFindKey( kv.Value, key, src );
						continue;
					}
					if( kv.Key == key && src.ContainsKey( kv.Value.Value ) ) {
						kv.Value.Value = src[kv.Value.Value].Value;
					}
				}

			}
		}
	}
}
