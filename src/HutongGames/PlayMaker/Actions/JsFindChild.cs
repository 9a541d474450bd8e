/*
 * Finds a child transform under the owner GameObject by a name resolved through JsonPlaymaker. It
 * stores the child's GameObject, or null when no child matches. With hardFind, the lookup goes
 * through DMTransform.SerachChild instead of Transform.FindChild. everyFrame repeats the lookup in
 * OnUpdate.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class JsFindChild : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to search.")]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[Tooltip("The name of the child. Note, you can specify a path to the child, e.g., LeftShoulder/Arm/Hand/Finger")]
		public FsmString childNameJs;
		
		public bool hardFind;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the child in a GameObject variable.")]
		public FsmGameObject storeResult;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			childNameJs = string.Empty;
			storeResult = null;
			everyFrame = false;
			hardFind = false;
		}

		public override void OnEnter()
		{
			DoFindChild();
			
			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			DoFindChild();
		}
		
		void DoFindChild()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no target object, storeResult is left unchanged instead of being cleared.
			if (go == null) return;
			string childName = JsonPlaymaker.GetStringFromKey(childNameJs.Value, Fsm);
			// Transform.FindChild accepts a slash-separated path below the object, such as
			// "Arm/Hand".
			var trans = hardFind ? DMTransform.SerachChild(go.transform, childName) : go.transform.FindChild(childName);
			storeResult.Value = trans != null ? trans.gameObject : null;
		}
	}
}
