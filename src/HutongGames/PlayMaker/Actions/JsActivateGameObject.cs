/*
 * Sets the active state of the owner or a chosen GameObject from a flag read through
 * JsonPlaymaker, so the flag can be a literal or a /DB/ or /JS/ path. OnEnter applies it once, or
 * every frame when everyFrame is set. The last object changed and the flag used are kept so that
 * OnExit can apply the opposite state when resetOnExit is on.
 */
using DMSimpleJSON;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Activates/deactivates a Game Object. Use this to hide/show areas, or enable/disable many Behaviours at once.")]
	public class JsActivateGameObject : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to activate/deactivate.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
		[Tooltip("Check to activate, uncheck to deactivate Game Object.")]
		public FsmString jsActivate;

		[Tooltip("Recursively activate/deactivate all children.")]
		public FsmBool recursive;

		[Tooltip("Reset the game objects when exiting this state. Useful if you want an object to be active only while this state is active.\nNote: Only applies to the last Game Object activated/deactivated (won't work if Game Object changes).")]
		public bool resetOnExit;

		[Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
		public bool everyFrame;

		GameObject activatedGameObject;
		/// <summary>
		/// Last resolved flag; OnExit applies its inverse to activatedGameObject.
		/// </summary>
		bool IsActivate;

		public override void Reset()
		{
			gameObject = null;
			jsActivate = null;
			recursive = false;
			resetOnExit = false;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			DoActivateGameObject();
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoActivateGameObject();
		}

		public override void OnExit()
		{
			if (activatedGameObject == null) return;
			if (resetOnExit)
			{
				if (recursive.Value)
					SetActiveRecursively(activatedGameObject, !IsActivate);
				else
					activatedGameObject.SetActive(!IsActivate);
			}
		}

		void DoActivateGameObject()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The flag is resolved before the null check, so when no target is found the flag
			// still changes while activatedGameObject keeps the earlier object.
			IsActivate = DMData.toBool(JsonPlaymaker.GetStringFromKey(jsActivate.Value, this.Fsm));
			if (go == null) return;

			if (recursive.Value)
			{
				SetActiveRecursively(go, IsActivate);
			}
			else
			{
				go.SetActive(IsActivate);
			}

			activatedGameObject = go;
		}

		public void SetActiveRecursively(GameObject go, bool state)
		{
			go.SetActive(state);
			// Enumerating a Transform yields only its direct children; the recursion reaches the
			// deeper levels.
			foreach (Transform child in go.transform)
			{
				SetActiveRecursively(child.gameObject, state);
			}
		}
	}
}
