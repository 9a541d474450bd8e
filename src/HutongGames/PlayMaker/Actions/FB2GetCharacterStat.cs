/*
 * Reads one stat of the selected PlayerData. It stores the value as a string at storeJs and as a
 * float in store unless store is None.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetCharacterStat:FsmStateAction {
		public enum eTarget {
			user,
			enemy,
			hitter,
			pitcher,
		}

		public enum eStat {
			power_velocity,
			impact_diameter,
			impact_speed,
			force_decrease,
			pitch_diameter,
		}

		[RequiredField]
		public eTarget target;
		[RequiredField]
		public eStat stat;

		public FsmString storeJs;
		[UIHint(UIHint.Variable)]
		public FsmFloat store;

		#region implemented methods
		public override void Reset() {
			target = eTarget.user;
			stat = eStat.power_velocity;

			storeJs = "/JS/";
			store = null;
		}

		public override void OnEnter() {
			// The enum name is split at underscores into the two keys passed to GetStat, so
			// impact_speed becomes "impact" and "speed". Each member needs an underscore, and any
			// text after a second one is ignored.
			string[] key = stat.ToString().Split('_');
			PlayerData play = null;

			switch(target) {
				case eTarget.user: play = PlayerData.user; break;
				case eTarget.enemy: play = PlayerData.enemy; break;
				case eTarget.hitter: play = PlayerData.hitter; break;
				case eTarget.pitcher: play = PlayerData.pitcher; break;
			}

			float value = play.GetStat(key[0], key[1]);

			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, value.ToString());
			if(!store.IsNone) store.Value = value;

			Finish();
		}

		public override void OnExit() {
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
		#endregion
	}
}
