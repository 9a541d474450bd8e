using UnityEngine;

/// <summary>
/// Hands an NGUI click on this widget to a PlayMaker FSM: the FSM named targetFsm on targetObject
/// (else its first FSM) gets this widget in its GameObject variable storeObject, the widget's
/// toggle value in its bool variable storeValue, and then eventClick. When eventChange is set, the
/// toggle's change (a click or a value set from code) sends it instead, with the new value.
/// </summary>
public class NGuiPlaymakerEvent : MonoBehaviour
{
	public GameObject targetObject;
	public string targetFsm = string.Empty;
	public string eventClick = string.Empty;
	public string eventChange = string.Empty;
	public string storeObject = string.Empty;
	public string storeValue = string.Empty;

	void Start()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if(toggle)
		{
			EventDelegate.Add(toggle.onChange, OnChange, false);
		}
	}

	void OnChange()
	{
		if(!string.IsNullOrEmpty(eventChange))
			Send(eventChange);
	}

	void OnClick()
	{
		if(string.IsNullOrEmpty(eventChange))
			Send(eventClick);
	}

	void Send(string fsmEvent)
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
		fsm.SendEvent(fsmEvent);
	}
}
