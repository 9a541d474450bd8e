/*
 * Redirects the NGuiPlaymakerEvent components on an object, or on it and its children, to a target
 * object and FSM. It can replace their click event and stores the store variable's name. With
 * resetOnExit, each changed component's settings are saved on entry as NguiEvent snapshots and
 * written back on exit. NguiSetEventIntercept also uses NguiEvent.
 */
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("NguiSetEventTarget.")]
	[ActionCategory("NGUI")]
	public class NguiSetEventTarget : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject eventObject;
		public FsmBool includeChild;
		public FsmOwnerDefault targetObject;
		public FsmString targetFsmName;
		public FsmGameObject storeEventObject;
		public FsmString eventClick;
		public bool resetOnExit;

		public override void Reset()
		{
			this.eventObject = null;
			this.includeChild = true;
			this.targetObject = null;
			this.targetFsmName = string.Empty;
			this.storeEventObject = null;
			this.eventClick = new FsmString
			{
				UseVariable = true
			};
			this.resetOnExit = false;
		}

		/// <summary>
		/// A value copy of a component's routing settings: Set writes them back, and SendEvent
		/// replays them without the component.
		/// </summary>
		public struct NguiEvent
		{
			GameObject targetObject;
			string targetFsm;
			public string eventClick;
			public string eventChange;
			string storeObject;
			string storeValue;

			public NguiEvent(NGuiPlaymakerEvent ev)
			{
				targetObject = ev.targetObject;
				targetFsm = ev.targetFsm;
				eventClick = ev.eventClick;
				eventChange = ev.eventChange;
				storeObject = ev.storeObject;
				storeValue = ev.storeValue;
			}

			public void Set(NGuiPlaymakerEvent ev)
			{
				ev.targetObject = targetObject;
				ev.targetFsm = targetFsm;
				ev.eventClick = eventClick;
				ev.eventChange = eventChange;
				ev.storeObject = storeObject;
				ev.storeValue = storeValue;
			}

			public void SendEvent()
			{
				// Falls back to the first PlayMakerFSM on the object when no FSM has the saved
				// name.
				var fsm = PlayMakerFSM.FindFsmOnGameObject(targetObject, targetFsm);
				if (fsm == null)
				{
					fsm = targetObject ? targetObject.GetComponent<PlayMakerFSM>() : null;
				}
				if (fsm == null) { return; }

				if (!string.IsNullOrEmpty(storeObject))
				{
					// storeObject holds a variable name, and the receiving FSM gets the target
					// object in its GameObject variable of that name.
					fsm.FsmVariables.FindFsmGameObject(storeObject).Value = targetObject;
				}
				
				if (!string.IsNullOrEmpty(storeValue))
				{
					var toggle = targetObject.GetComponent<UIToggle>();
					if (toggle)
					{
						fsm.FsmVariables.FindFsmBool(storeValue).Value = toggle.value;
					}
				}

				// A non-empty change event takes precedence over the click event.
				fsm.SendEvent(string.IsNullOrEmpty(eventChange) ? eventClick : eventChange);
			}
		}

		/// <summary>
		/// Filled only when resetOnExit is set; null means there is nothing to restore.
		/// </summary>
		Dictionary<NGuiPlaymakerEvent, NguiEvent> backup;

		private void AddBackup(NGuiPlaymakerEvent ev)
		{
			if (backup == null)
			{
				backup = new Dictionary<NGuiPlaymakerEvent, NguiEvent>();
			}
			backup[ev] = new NguiEvent(ev);
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(this.targetObject);
			// Takes the variable's name, not its value; SendEvent later resolves that name in the
			// receiving FSM.
			var goStore = storeEventObject != null ? storeEventObject.Name : string.Empty;

			if (includeChild.Value)
			{
				// Includes the event object itself and, by default, only active objects.
				var list = eventObject.Value.GetComponentsInChildren<NGuiPlaymakerEvent>();

				foreach (var ev in list)
				{
					if (resetOnExit)
					{
						AddBackup(ev);
					}
					ev.targetObject = go;
					ev.targetFsm = targetFsmName.Value;
					if (!eventClick.IsNone)
					{
						ev.eventClick = eventClick.Value;
					}
					ev.storeObject = goStore;
				}
			}
			else
			{
				var ev = eventObject.Value.GetComponent<NGuiPlaymakerEvent>();
				if (ev != null)
				{
					if (resetOnExit)
					{
						AddBackup(ev);
					}
					ev.targetObject = go;
					ev.targetFsm = targetFsmName.Value;
					if (!eventClick.IsNone)
					{
						ev.eventClick = eventClick.Value;
					}
					ev.storeObject = goStore;
				}
			}

			Finish();
		}

		public override void OnExit()
		{
			if (backup == null) { return; }
			foreach (var val in backup)
			{
				var ev = val.Key;
				// Skips components destroyed since entry, which compare equal to null in Unity.
				if (ev == null) { continue; }
				val.Value.Set(ev);
			}
			backup = null;
		}
	}
}
