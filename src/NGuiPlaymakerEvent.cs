using UnityEngine;

/// <summary>
/// Hands an NGUI click on this widget to a PlayMaker FSM: the FSM named targetFsm on targetObject
/// (else its first FSM) gets this widget in its GameObject variable storeObject, the widget's
/// toggle value in its bool variable storeValue, and then eventChange, or eventClick when no
/// change event is set.
/// </summary>
public class NGuiPlaymakerEvent : MonoBehaviour
{
	public GameObject targetObject;
	public string targetFsm = string.Empty;
	public string eventClick = string.Empty;
	public string eventChange = string.Empty;
	public string storeObject = string.Empty;
	public string storeValue = string.Empty;

	void OnClick()
	{
		if(targetObject == null)
			return;
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(targetObject, targetFsm);
		if(fsm == null)
		{
			fsm = targetObject.GetComponent<PlayMakerFSM>();
		}
		if(fsm == null)
			return;

		if(!string.IsNullOrEmpty(storeObject))
		{
			fsm.FsmVariables.FindFsmGameObject(storeObject).Value = gameObject;
		}
		if(!string.IsNullOrEmpty(storeValue))
		{
			UIToggle toggle = GetComponent<UIToggle>();
			if(toggle)
			{
				fsm.FsmVariables.FindFsmBool(storeValue).Value = toggle.value;
			}
		}
		fsm.SendEvent(string.IsNullOrEmpty(eventChange) ? eventClick : eventChange);
	}
}
