/*
 * Redirects the target's NGuiPlaymakerEvent so its clicks send nguiEvent to this FSM. On exit it
 * restores the saved settings and, with sendTargetEvent, forwards the original event.
 */
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSetEventTarget.")]
	[ActionCategory("NGUI")]
	public class NguiSetEventIntercept : FsmStateAction
	{
		public FsmGameObject targetObject;
		public FsmString storeObject;
		public FsmEvent nguiEvent;
		public FsmBool sendTargetEvent;
		NGuiPlaymakerEvent ev;
		NguiSetEventTarget.NguiEvent backup;

		public override void Reset()
		{
			this.targetObject = null;
			this.nguiEvent = null;
			this.sendTargetEvent = false;
		}

		public override void OnEnter()
		{
			// A target without the event component, or none, intercepts nothing.
			ev = targetObject.Value ? targetObject.Value.GetComponent<NGuiPlaymakerEvent>() : null;
			if (ev)
			{
				backup = new NguiSetEventTarget.NguiEvent(ev);
				ev.targetObject = this.Owner;
				ev.targetFsm = this.Fsm.Name;
				ev.eventClick = nguiEvent.Name;
				// Change and store-value settings are cleared, so only the click event reaches
				// this FSM while the intercept lasts.
				ev.eventChange = null;
				ev.storeObject = storeObject.Value;
				ev.storeValue = null;
			}
			Finish();
		}

		public override void OnExit()
		{
			if (ev == null) { return; }
			// The saved copy both restores the component and replays the original event, so the
			// click still reaches its first destination after this state.
			backup.Set(ev);
			if (sendTargetEvent.Value)
			{
				backup.SendEvent();
			}
		}
	}
}
