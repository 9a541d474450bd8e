/*
 * Swaps the two characters between the hitter and pitcher roles. Each character gets bat and ball
 * visibility and a controller for its new role. The Hitter and Pitcher singletons, and the
 * Pitching and Batting systems, receive the swapped characters. The Player component then moves to
 * the other side's transform, and the UI is told the round changed.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	public class FB2HitterPitcherSwitch:FsmStateAction {
		#region implemented methods
		public override void Reset() {
		}

		public override void OnEnter() {
			Transform hitter = Hitter.instance.transform;
			Transform pitcher = Pitcher.instance.transform;

			Character hitterCh = hitter.GetChild(0).GetComponent<Character>();
			Character pitcherCh = pitcher.GetChild(0).GetComponent<Character>();

			hitterCh.ShowBat(false);
			hitterCh.ShowBall(true);
			hitterCh.SetController(Athlete.eAthlete.pitcher);

			pitcherCh.ShowBat(true);
			pitcherCh.ShowBall(false);
			pitcherCh.SetController(Athlete.eAthlete.hitter);

			Hitter.instance.SetCharacter(pitcherCh.gameObject);
			Pitcher.instance.SetCharacter(hitterCh.gameObject);

			Pitching.instance.InitCharacter(hitterCh);
			Batting.instance.InitCharacter(pitcherCh);

			// The role and the enemy-ready flag are read before the old Player is destroyed, so
			// the new component can take them over. If the player was batting, the new Player goes
			// on the pitcher transform.
			Athlete.eAthlete atlt = Player.instance.athlete.athletePos;
			bool bIsEnemyReady = Player.instance.IsEnemyReady;
			Player.instance.tag = "Untagged";
			GameObject.Destroy(Player.instance);
			if(atlt == Athlete.eAthlete.hitter) {
				Player.instance = pitcher.gameObject.AddComponent<Player>();
				Player.instance.Init(Pitcher.instance, Hitter.instance);
			} else {
				Player.instance = hitter.gameObject.AddComponent<Player>();
				Player.instance.Init(Hitter.instance, Pitcher.instance);
			}
			Player.instance.SetControlZone();
			Player.instance.IsEnemyReady = bIsEnemyReady;

			UIGame.instance.SetChangeRound();

			Finish();
		}
		#endregion
	}
}
