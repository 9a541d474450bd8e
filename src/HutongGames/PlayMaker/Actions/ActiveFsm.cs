/*
 * Runs once when its state is entered and finishes immediately. It resolves a GameObject and
 * optionally activates it, then picks one PlayMakerFSM on it, writes values into that FSM's named
 * variables, sets the component's enabled flag and sends it an event. Every step after the lookup
 * works on the fsmComponent field, so the order is fixed. A missing GameObject ends the action
 * silently, and a missing FSM component logs an error and skips the rest.
 */
using System;
using System.Reflection;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Enables/Disables an FSM component on a GameObject.")]
	[ActionCategory(ActionCategory.StateMachine)]
	public class ActiveFsm : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate.")]
		public FsmOwnerDefault gameObject;

		[UIHint(UIHint.FsmName)]
		[Tooltip("Optional name of FSM on GameObject. Useful if you have more than one FSM on a GameObject.")]
		public FsmString fsmName;

		/// <summary>
		/// When true, the target is activated before its FSM is looked up; false leaves the active
		/// state as it is and never deactivates.
		/// </summary>
		public FsmBool setActive;

		public FsmBool enable;

		/// <summary>
		/// Names of variables on the target FSM; each entry pairs by index with setValiables, which
		/// holds the value to write.
		/// </summary>
		[CompoundArray("Valiable List Js", "Valiable name", "SetJsValiable")]
		public FsmString[] valiables;

		public FsmVar[] setValiables;

		public FsmString sendEvent;

		private PlayMakerFSM fsmComponent;

		public override void Reset()
		{
			this.gameObject = null;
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
			GameObject ownerDefaultTarget = base.Fsm.GetOwnerDefaultTarget(this.gameObject);
			if (ownerDefaultTarget == null)
			{
				return;
			}
			if (this.setActive.Value)
			{
				ownerDefaultTarget.SetActive(true);
			}
			// With a name, the first PlayMakerFSM whose FsmName matches exactly is used; with an
			// empty name, the first PlayMakerFSM on the object is taken.
			if (!string.IsNullOrEmpty(this.fsmName.Value))
			{
				PlayMakerFSM[] components = ownerDefaultTarget.GetComponents<PlayMakerFSM>();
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
				this.fsmComponent = ownerDefaultTarget.GetComponent<PlayMakerFSM>();
			}
			if (this.fsmComponent == null)
			{
				base.LogError("Missing FsmComponent!");
				return;
			}
			if (this.valiables != null)
			{
				FsmVariables fsmVariables = this.fsmComponent.FsmVariables;
				// Starting at -1 with a pre-increment visits indices 0 to Length-1, and an empty
				// array writes nothing.
				int num = -1;
				while (++num < this.valiables.Length)
				{
					this.setValiables[num].UpdateValue();
					// The source entry's Type picks the typed lookup. For example, a Float entry
					// paired with the name "speed" writes floatValue into the target's FsmFloat
					// "speed". Types without a case are skipped.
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
						// Only strings pass through JsonPlaymaker.GetStringFromKey with this
						// action's FSM before being stored; other types are copied directly.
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
			// A None enable variable leaves the component's enabled flag unchanged.
			if (!this.enable.IsNone)
			{
				this.fsmComponent.enabled = this.enable.Value;
			}
			// Variables are written before the event is sent, so states the event reaches read the
			// new values; a null or empty sendEvent sends nothing.
			if (this.sendEvent != null && !string.IsNullOrEmpty(this.sendEvent.Value))
			{
				this.fsmComponent.SendEvent(this.sendEvent.Value);
			}
		}
	}
}
