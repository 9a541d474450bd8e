/*
 * Does the same work as ActiveFsm, but finds the target GameObject by name instead of through an
 * owner-default reference. It optionally activates the object and selects one PlayMakerFSM on it
 * by FSM name. It then writes values into that FSM's variables, sets its enabled flag and sends it
 * an event, finishing on entry. Each step after the lookup uses the fsmComponent field, so the
 * steps must run in this order.
 */
using System;
using System.Reflection;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Enables/Disables an FSM component on a GameObject.")]
	[ActionCategory(ActionCategory.StateMachine)]
	public class ActiveFsmFindScene : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject that owns the FSM component.")]
		public FsmString eventTarget;

		[UIHint(UIHint.FsmName)]
		[Tooltip("Optional name of FSM on GameObject. Useful if you have more than one FSM on a GameObject.")]
		public FsmString fsmName;

		public FsmBool setActive;

		public FsmBool enable;

		/// <summary>
		/// Variable names on the target FSM, matched by index with setValiables.
		/// </summary>
		[CompoundArray("Valiable List Js", "Valiable name", "SetJsValiable")]
		public FsmString[] valiables;

		public FsmVar[] setValiables;

		public FsmString sendEvent;

		private PlayMakerFSM fsmComponent;

		public override void Reset()
		{
			this.eventTarget = string.Empty;
			this.fsmName = string.Empty;
			this.enable = true;
			this.setActive = false;
			this.sendEvent = null;
			this.valiables = null;
			this.setValiables = null;
		}

		public override void OnEnter()
		{
			this.DoEnableFSM();
			base.Finish();
		}

		private void DoEnableFSM()
		{
			// GameObject.Find returns only an active object with that name, or null, and null ends
			// the action without logging.
			GameObject gameObject = (string.IsNullOrEmpty(this.eventTarget.Value)) ? base.Owner : GameObject.Find(this.eventTarget.Value);
			if (gameObject == null)
			{
				return;
			}
			// Activation only ever turns the object on, never off.
			if (this.setActive.Value)
			{
				gameObject.SetActive(true);
			}
			// A non-empty fsmName selects the first component whose FsmName matches exactly;
			// otherwise the first PlayMakerFSM on the object is used.
			if (!string.IsNullOrEmpty(this.fsmName.Value))
			{
				PlayMakerFSM[] components = gameObject.GetComponents<PlayMakerFSM>();
				foreach (PlayMakerFSM playMakerFSM in components)
				{
					if (playMakerFSM.FsmName == this.fsmName.Value)
					{
						this.fsmComponent = playMakerFSM;
						break;
					}
				}
			}
			else
			{
				this.fsmComponent = gameObject.GetComponent<PlayMakerFSM>();
			}
			// An error is logged and no variables, enabled flag or event are touched.
			if (this.fsmComponent == null)
			{
				base.LogError("Missing FsmComponent!");
				return;
			}
			if (this.valiables != null)
			{
				FsmVariables fsmVariables = this.fsmComponent.FsmVariables;
				// The pre-incremented index runs from 0 to Length-1, so an empty array writes
				// nothing.
				int num = -1;
				while (++num < this.valiables.Length)
				{
					// UpdateValue is called on each entry before its Type and typed field are
					// read.
					this.setValiables[num].UpdateValue();
					// The entry's Type chooses the typed lookup. For example, an Int entry paired
					// with "score" sets the target's FsmInt "score" to intValue. Unlisted types
					// are ignored.
					switch (this.setValiables[num].Type)
					{
						case VariableType.Float:
							fsmVariables.FindFsmFloat(this.valiables[num].Value).Value = this.setValiables[num].floatValue;
							break;
						case VariableType.Int:
							fsmVariables.FindFsmInt(this.valiables[num].Value).Value = this.setValiables[num].intValue;
							break;
						case VariableType.Bool:
							fsmVariables.FindFsmBool(this.valiables[num].Value).Value = this.setValiables[num].boolValue;
							break;
						case VariableType.GameObject:
							fsmVariables.FindFsmGameObject(this.valiables[num].Value).Value = this.setValiables[num].gameObjectValue;
							break;
						// Only string values are passed through JsonPlaymaker.GetStringFromKey
						// with this action's FSM before storing.
						case VariableType.String:
							fsmVariables.FindFsmString(this.valiables[num].Value).Value = JsonPlaymaker.GetStringFromKey(this.setValiables[num].stringValue, base.Fsm);
							break;
						case VariableType.Vector2:
							fsmVariables.FindFsmVector2(this.valiables[num].Value).Value = this.setValiables[num].vector2Value;
							break;
						case VariableType.Vector3:
							fsmVariables.FindFsmVector3(this.valiables[num].Value).Value = this.setValiables[num].vector3Value;
							break;
						case VariableType.Color:
							fsmVariables.FindFsmColor(this.valiables[num].Value).Value = this.setValiables[num].colorValue;
							break;
						case VariableType.Rect:
							fsmVariables.FindFsmRect(this.valiables[num].Value).Value = this.setValiables[num].rectValue;
							break;
						case VariableType.Material:
							fsmVariables.FindFsmMaterial(this.valiables[num].Value).Value = this.setValiables[num].materialValue;
							break;
						case VariableType.Texture:
							fsmVariables.FindFsmTexture(this.valiables[num].Value).Value = this.setValiables[num].textureValue;
							break;
						case VariableType.Quaternion:
							fsmVariables.FindFsmQuaternion(this.valiables[num].Value).Value = this.setValiables[num].quaternionValue;
							break;
						case VariableType.Object:
							fsmVariables.FindFsmObject(this.valiables[num].Value).Value = this.setValiables[num].objectReference;
							break;
					}
				}
			}
			// A None value leaves enabled unchanged, as in ActiveFsm.
			if (!this.enable.IsNone)
			{
				this.fsmComponent.enabled = this.enable.Value;
			}
			// Sending comes last, after variables and the enabled flag are set; a null or empty
			// name sends nothing.
			if (this.sendEvent != null && !string.IsNullOrEmpty(this.sendEvent.Value))
			{
				this.fsmComponent.SendEvent(this.sendEvent.Value);
			}
		}
	}
}
