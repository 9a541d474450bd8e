/*
 * Re-initializes the user's or the enemy's PlayerData from the matching node of Tables.rootJson
 * and then finishes. For hitter and pitcher, the side is chosen by the local athlete's position,
 * as in the other FB2 actions. When destroyGameObject is set, it then clears the character and
 * catcher references on the returned data.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	public class FB2UpdatePlayerData : FsmStateAction
	{
		public eTarget target;
		public FsmBool destroyGameObject;
		public enum eTarget {
			user,enemy,hitter,pitcher
		}
		
		
		public override void Reset()
		{
			target = eTarget.user;
			destroyGameObject = true;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{
			
			PlayerData playerData = null;
			switch (target) {
			case eTarget.user:
				playerData = NetData.instance.playerData.Init(Tables.rootJson["user"]);
				break;
			case eTarget.enemy:
				playerData = NetData.instance.enemyData.Init(Tables.rootJson["enemy"]);
				break;
			case eTarget.hitter:
				playerData = (Player.instance.athlete.athletePos == 0) ? NetData.instance.playerData.Init(Tables.rootJson["user"]): NetData.instance.enemyData.Init(Tables.rootJson["enemy"]);
				break;
			case eTarget.pitcher:
				playerData = (Player.instance.athlete.athletePos == Athlete.eAthlete.pitcher) ? 
					NetData.instance.playerData.Init(Tables.rootJson["user"]) : 
						NetData.instance.enemyData.Init(Tables.rootJson["enemy"]);
				break;
			}
			// Only the references are set to null here. No Destroy call is made.
			if (destroyGameObject.Value) {
				playerData.catcher = null;
				playerData.character = null;
			}
			Finish();
		}
	}
}
