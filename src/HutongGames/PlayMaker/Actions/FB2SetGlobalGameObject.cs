/*
 * Replaces a player's character, catcher or bat with one built from a JSON string. OnEnter picks
 * the user or enemy PlayerData from target and writes the string resolved from keyJs into that
 * data. It calls UpdateData and loads a new object from the resulting ids. It can then copy the
 * old object's pose before destroying the old object. The new reference goes back on the
 * PlayerData and into storeObject.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory ("FB2")]
	public class FB2SetGlobalGameObject : FsmStateAction
	{
		public eTarget target;
		public eType type;
		
		public FsmBool keepPosition;
		
		[RequiredField]
		public FsmString keyJs;
		
		[UIHint(UIHint.Variable)]
		public FsmGameObject storeObject;
		
		public enum eTarget {
			user,enemy,hitter,pitcher
		}
		
		public enum eType {
			character, catcher,bat
		}
		
		
		public override void Reset()
		{
			target = eTarget.user;
			type = eType.character;
			
			keepPosition = true;
			
			keyJs = "/JS/";
			
			storeObject = null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter()
		{

			PlayerData playerData = null;
			switch (target) {
			case eTarget.user:
				playerData = NetData.instance.playerData;
				break;
			case eTarget.enemy:
				playerData = NetData.instance.enemyData;
				break;
			case eTarget.hitter:
				// hitter and pitcher choose by the local athlete's position. Position 0 (hitter)
				// or pitcher selects the user's data, and any other position selects the enemy's.
				playerData = (Player.instance.athlete.athletePos == 0) ? NetData.instance.playerData : NetData.instance.enemyData;
				break;
			case eTarget.pitcher:
				playerData = (Player.instance.athlete.athletePos == Athlete.eAthlete.pitcher) ? NetData.instance.playerData : NetData.instance.enemyData;
				break;
			}
			
			string json = keyJs.Value.GetStringFromKey (Fsm);

			
			GameObject obj = null;
			
			// Each case writes the JSON and calls UpdateData before loading, so the loader reads
			// ids only after the write. The bat case equips the new bat on the existing character
			// instead of replacing an object.
			switch (type) {
			case eType.character:
				playerData.data["athlete"] = json;
				playerData.UpdateData();
				obj = Character.LoadCharacterFromID(playerData.athilte["id"].Value, playerData.batData["id"].Value, null, playerData.athilte);
				break;
			case eType.catcher:
				playerData.data["catcher"] = json;
				playerData.UpdateData();
				obj = Catcher.LoadCatcherFromID(playerData.catcherData["id"], null);
				break;
			case eType.bat:
				playerData.athilte["bat"] = json;
				playerData.UpdateData();
				
				obj = Character.LoadBat(playerData.batData["id"], null);
				playerData.character.GetComponent<Character>().Equip(Character.eEquip.bat, obj);
				break;
			}
			
			// The pose is copied before the old object is destroyed below. Bats have no case here.
			if (keepPosition.Value) {
				switch (type) {
				case eType.character:
					obj.transform.position = playerData.character.transform.position;
					obj.transform.rotation = playerData.character.transform.rotation;
					break;
				case eType.catcher:
					obj.transform.position = playerData.catcher.transform.position;
					obj.transform.rotation = playerData.catcher.transform.rotation;
					break;
				}
			}
			
			switch (type) {
			case eType.character:
				GameObject.DestroyObject(playerData.character);
				playerData.character = obj;
				break;
			case eType.catcher:
				GameObject.DestroyObject(playerData.catcher);
				playerData.catcher = obj;
				break;
			}
			
			if (storeObject != null)
				storeObject.Value = obj;
			
			Finish();
		}
	}
}
