/*
 * Stores one game object from one side of the match: its character, catcher, bat or ball. user and
 * enemy pick the player or enemy data from NetData directly. hitter and pitcher pick whichever of
 * the two currently holds that role, judged by Player.instance's athlete position. Bat and ball
 * come from the character's Character component through GetEquip.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	public class FB2GetGlobalGameObject:FsmStateAction {
		public enum eTarget {
			user,
			enemy,
			hitter,
			pitcher,
		}

		public enum eType {
			character,
			catcher,
			bat,
			ball,
		}

		public eTarget target;
		public eType type;
		[RequiredField]
		public FsmGameObject store;

		#region implemented methods
		public override void Reset() {
			target = eTarget.user;
			type = eType.character;
			store = null;
		}

		public override void OnEnter() {
			PlayerData data = null;
			switch(target) {
				case eTarget.user: {
					data = NetData.instance.playerData;
				}
				break;

				case eTarget.enemy: {
					data = NetData.instance.enemyData;
				}
				break;

				case eTarget.hitter: {
					data = (Player.instance.athlete.athletePos == Athlete.eAthlete.hitter) ? NetData.instance.playerData : NetData.instance.enemyData;
				}
				break;

				case eTarget.pitcher: {
					data = (Player.instance.athlete.athletePos == Athlete.eAthlete.pitcher) ? NetData.instance.playerData : NetData.instance.enemyData;
				}
				break;
			}

			GameObject select = null;
			switch(type) {
				case eType.character: select = data.character; break;

				case eType.catcher: select = data.catcher; break;

				case eType.bat: {
					Character c = data.character.GetComponent<Character>();
					select = c.GetEquip(Character.eEquip.bat);
				}
				break;

				case eType.ball: {
					Character c = data.character.GetComponent<Character>();
					select = c.GetEquip(Character.eEquip.ball);
				}
				break;
			}

			// When the chosen object is null the action returns without finishing. It stays active
			// in its state, and store keeps its old value.
			if(select == null) return;

			store.Value = select;

			Finish();
		}
		#endregion
	}
}
