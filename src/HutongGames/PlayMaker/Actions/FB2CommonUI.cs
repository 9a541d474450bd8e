/*
 * Drives the shared common UI from a single PlayMaker action. It finds or loads the UI, optionally
 * copies values into that UI's FSM variables, then sends the event for the selected method.
 * GetCommonUI keeps the UI in the global variable uiCommon, loading it from resources and marking
 * it DontDestroyOnLoad the first time, so later calls and scene loads reuse it. Fades with
 * waitFadeInOut set, and the None method, stay active and are finished by OnUpdate.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("FB2")]
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	public class FB2CommonUI:FsmStateAction {
		public enum eMethod {
			ShowLoadingProgress,
			HideLoadingProgress,
			FadeOut,
			FadeIn,
			LockInput,
			UnlockInput,
			ShortMessage,
			WaitTouch,
			None,
			BackButtonNotify,
			BackButtonNotifyRemove,
		}

		public eMethod method;
		/// <summary>
		/// valiables and setValiables are paired by index: valiables[i] names a variable in the
		/// common UI FSM, and setValiables[i] supplies its value. WaitTouch uses entries 0 and 1 of
		/// both arrays, and BackButtonNotify uses entries 0 and 1 of setValiables.
		/// </summary>
		[CompoundArray("Valiable List", "Valiable name", "SetJsValiable")]
		public FsmString[] valiables;

		public FsmVar[] setValiables;
		public FsmBool waitFadeInOut;

		public override void Reset() {
			method = eMethod.ShowLoadingProgress;

			valiables = new FsmString[0];
			setValiables = new FsmVar[0];
			waitFadeInOut = false;
		}

		// 공통 UI를 가져온다.
		public static PlayMakerFSM GetCommonUI() {
			// 전역변수에 공통 UI가 있는지 체크
			FsmGameObject uiCommon = FsmVariables.GlobalVariables.FindFsmGameObject("uiCommon");
			if(uiCommon.Value == null) {
				uiCommon.Value = FB2Resources.resource.LoadResource<GameObject>("Ui/Common/UI_Common");
				GameObject.DontDestroyOnLoad(uiCommon.Value);
			}

			return uiCommon.Value.GetComponent<PlayMakerFSM>();
		}

		#region implemented methods
		public override void OnEnter() {
			// 공통 UI 겟은 잊지 말용!
			PlayMakerFSM commonFsm = GetCommonUI();
			switch(method) {
				case eMethod.ShowLoadingProgress: {
					if(valiables.Length > 0) {
						// UpdateValue refreshes the FsmVar from its source variable before
						// stringValue is read.
						setValiables[0].UpdateValue();
						commonFsm.FsmVariables.FindFsmString(valiables[0].Value).Value = setValiables[0].stringValue;
					}
					commonFsm.SendEvent("UI / WAIT ON");
					Finish();
				}
				break;

				case eMethod.HideLoadingProgress: {
					if(valiables.Length > 0) {
						setValiables[0].UpdateValue();
						// The target variable is written only if the common UI FSM has one by that
						// name, so an unknown name is ignored.
						FsmInt var = commonFsm.FsmVariables.FindFsmInt(valiables[0].Value);
						if(var != null)
							commonFsm.FsmVariables.FindFsmInt(valiables[0].Value).Value = setValiables[0].intValue;
					}
					commonFsm.SendEvent("UI / WAIT OFF");
					Finish();
				}
				break;

				case eMethod.FadeOut: {
					if(valiables.Length > 0) {
						setValiables[0].UpdateValue();
						commonFsm.FsmVariables.FindFsmColor(valiables[0].Value).Value = setValiables[0].colorValue;
					}
					commonFsm.SendEvent("UI / FADE OUT");

					// With waitFadeInOut true the action stays active until OnUpdate sees the fade
					// tween stop.
					if(!waitFadeInOut.Value)
						Finish();
				}
				break;

				case eMethod.FadeIn: {
					if(valiables.Length > 0) {
						setValiables[0].UpdateValue();
						commonFsm.FsmVariables.FindFsmColor(valiables[0].Value).Value = setValiables[0].colorValue;
					}
					commonFsm.SendEvent("UI / FADE IN");

					if(!waitFadeInOut.Value)
						Finish();
				}
				break;

				case eMethod.LockInput: {
					commonFsm.SendEvent("UI / LockInput");
					Finish();
				}
				break;

				case eMethod.UnlockInput: {
					commonFsm.SendEvent("UI / UnlockInput");
					Finish();
				}
				break;

				case eMethod.ShortMessage: {
					if(valiables.Length > 0) {
						setValiables[0].UpdateValue();
						FsmString var = commonFsm.FsmVariables.FindFsmString(valiables[0].Value);
						if(var != null)
							commonFsm.FsmVariables.FindFsmString(valiables[0].Value).Value = setValiables[0].stringValue;
					}
					commonFsm.SendEvent("UI / MSG");
					Finish();
				}
				break;

				case eMethod.WaitTouch: {
					setValiables[0].UpdateValue();
					commonFsm.FsmVariables.FindFsmGameObject(valiables[0].Value).Value = setValiables[0].gameObjectValue;
					setValiables[1].UpdateValue();
					commonFsm.FsmVariables.FindFsmString(valiables[1].Value).Value = setValiables[1].stringValue;
					commonFsm.SendEvent("UI / TOUCH");
					Finish();
				}
				break;

				case eMethod.BackButtonNotify: {
					setValiables[0].UpdateValue();
					setValiables[1].UpdateValue();
					// The notify is registered under this action's Owner, the same key DelNotify
					// uses for BackButtonNotifyRemove.
					UI_Common.instance.AddNotify(Owner, setValiables[0].stringValue, setValiables[1].stringValue);
					Finish();
				}
				break;

				case eMethod.BackButtonNotifyRemove: {
					UI_Common.instance.DelNotify(Owner);
					Finish();
				}
				break;
			}
		}

		public override void OnUpdate() {
			// Reads the UI straight from the global variable, relying on OnEnter having loaded it
			// through GetCommonUI. This per-frame check only runs while the action is still
			// active, which happens for None and for fades that wait. It ends the action on the
			// first frame the fade object's UITweener is disabled.
			FsmGameObject uiCommon = FsmVariables.GlobalVariables.FindFsmGameObject("uiCommon");
			PlayMakerFSM commonFsm = uiCommon.Value.GetComponent<PlayMakerFSM>();

			GameObject fade = commonFsm.FsmVariables.FindFsmGameObject("fade").Value;
			if(fade.GetComponent<UITweener>().enabled) return;

			Finish();
		}
		#endregion
	}
}
