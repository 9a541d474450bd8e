/*
 * Builds display text for a catcher ability and stores it at storeOptionJs. An array option
 * computes base plus catcherLv times per-level, reading its base and per-level values from the
 * paths in elements 0 and 2. A plain option is used directly. Floats become percentages before the
 * format string at stringFormatJs is applied.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2/Game")]
	public class FB2_SetCatcherOption : FsmStateAction
	{
		public FsmString abilityValue;
		public FsmString catcherLvJs;
		public FsmString stringFormatJs;
		public FsmString storeOptionJs;
		public FB2_SetCatcherOption ()
		{
		}

		public override void Reset ()
		{
			this.abilityValue = "/JS/";
			this.stringFormatJs = new FsmString{ UseVariable = true };
			this.storeOptionJs = new FsmString{ UseVariable = true };
		}
		
		public override void OnEnter ()
		{
			DMSimpleJSON.JSONNode optionNode = JsonPlaymaker.GetJsonFromKey( abilityValue.Value, this.Fsm );
			object option;
			if( optionNode.GetType() == typeof( DMSimpleJSON.JSONArray ) ) {
				DMSimpleJSON.JSONArray array = optionNode.AsArray;
				object first = DMData.String2Object( JsonPlaymaker.GetStringFromKey( array[0].Value, this.Fsm ) );
				object catcherLv = DMData.String2Object( JsonPlaymaker.GetStringFromKey( catcherLvJs.Value, this.Fsm ) );
				object th = DMData.String2Object( JsonPlaymaker.GetStringFromKey( array[2].Value, this.Fsm ) );

				// The base value's type decides the arithmetic. For floats, 0.5 + 2*0.25 = 1.0.
				// For ints, 10 + 3*2 = 16.
				if( first.GetType() == typeof( float ) ) {
					option = DMData.toFloat( first ) + DMData.toFloat( catcherLv ) * DMData.toFloat( th );
				} else {
					option = DMData.toInt( first ) + DMData.toInt( catcherLv ) * DMData.toInt( th );
				}
			} else {
				option = DMData.String2Object( optionNode.Value );
			}
			// A float is shown as a percentage, so 1.0 becomes "100%". After this, option is a
			// string.
			if( option.GetType() == typeof( float ) ) {
				option = (float)option * 100.0f + "%";
			}
			option = string.Format( JsonPlaymaker.GetStringFromKey( stringFormatJs.Value, this.Fsm ), option );
			JsonPlaymaker.SetStringFromKey( Fsm, storeOptionJs.Value, option.ToString() );
			Finish();
		}

		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
