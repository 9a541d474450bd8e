/*
 * Builds the athlete record used in play and stores it at storeAthleteJs. The record holds the
 * athlete and bat cards from FB2ID2CardDisplay.Key2Card, their merged skills, the trait level and
 * free trait points, and the user's actTrait array. Empty mult, add and keep containers are added
 * after the store call.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions{
	[ActionCategory("FB2/Game")]
    public class FB2_MakePlayAthlete : FsmStateAction
	{
		public FsmString userJs;
		public FsmString storeAthleteJs;
		
		public FB2_MakePlayAthlete()
		{
		}
		
		public override void Reset()
		{
			userJs = "/DB/";
			storeAthleteJs = "/DB/";
		}
		
		public override void OnEnter()
		{

			JSONClass userJson = JsonPlaymaker.GetJsonFromKey( userJs.Value, this.Fsm ).AsObject;

			JSONClass athleteJson = FB2ID2CardDisplay.Key2Card( userJs.Value, "athlete", false, this.Fsm ).AsObject;
			JSONClass batJson = FB2ID2CardDisplay.Key2Card( userJs.Value, "bat", false, this.Fsm ).AsObject;
			JSONClass playInAthlete = new JSONClass();
			playInAthlete[ "card" ] = athleteJson;
			playInAthlete[ "bat" ] = batJson;
			playInAthlete[ "skills" ] = new JSONClass();
			foreach( KeyValuePair< string, JSONNode > skill in athleteJson[ "skills" ].AsObject.Dict ) {
				playInAthlete[ "skills" ][ skill.Key ] = skill.Value;
			}
			// Bat skills are written after athlete skills, so a bat skill replaces an athlete
			// skill with the same key.
			foreach( KeyValuePair< string, JSONNode > skill in batJson[ "skills" ].AsObject.Dict ) {
				playInAthlete[ "skills" ][ skill.Key ] = skill.Value;
			}
			// The trait level comes from the trait's experience and the "upgrade/trait" table.
			// Free points are that level minus the traits already gained: level 5 with 2 gained
			// gives 3.
			athleteJson[ "trait" ][ "lv" ].AsInt = Tables.GetLv( Tables.instance.GetData( "upgrade/trait" ).AsObject, athleteJson[ "trait" ][ "exp" ].AsInt );
			playInAthlete[ "traitPoint" ].AsInt = athleteJson[ "trait" ][ "lv" ].AsInt - athleteJson[ "trait" ][ "get" ].AsArray.Count;

			// The user always ends up with an actTrait entry, which is an empty array if there was
			// none.
			if( !userJson.AsObject.ContainsKey( "actTrait" ) )
				userJson[ "actTrait" ] = new JSONArray();
			
			playInAthlete[ "actTrait" ] = userJson[ "actTrait" ];
			
            JsonPlaymaker.SetJsonFromKey( this.Fsm, storeAthleteJs.Value, playInAthlete );
			
			playInAthlete[ "mult" ] = new JSONClass();
			playInAthlete[ "add" ] = new JSONClass();
			playInAthlete[ "keep" ][ "mult" ] = new JSONClass();
			playInAthlete[ "keep" ][ "add" ] = new JSONClass();
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove( this.Fsm );
		}
	}
}
