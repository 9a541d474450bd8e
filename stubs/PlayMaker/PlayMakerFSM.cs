// Stand-in for PlayMaker's PlayMakerFSM component: holds one Fsm (its name, variables and declared
// events) on a GameObject. SendEvent records the event on the Fsm (see Fsm.LastEvent/SentEvents);
// no state graph runs. In a prefab file:
//   {"type":"PlayMakerFSM","fsm":{"name":"FSM","events":[{"name":"ok"}],
//    "variables":{"StringVariables":[{"name":"x","value":"1"}]}}}
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField] Fsm fsm = new Fsm();

	public Fsm Fsm
	{
		get
		{
			if (fsm.Owner != this)
				fsm.Owner = this;
			return fsm;
		}
	}

	public string FsmName
	{
		get { return Fsm.Name; }
		set { Fsm.Name = value; }
	}

	public FsmVariables FsmVariables
	{
		get { return Fsm.Variables; }
	}

	public FsmEvent[] FsmEvents
	{
		get { return Fsm.Events; }
	}

	public string ActiveStateName
	{
		get { return Fsm.ActiveStateName; }
	}

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	/// <summary>The first PlayMakerFSM on the GameObject whose FSM has the name; null if none or no GameObject.</summary>
	public static PlayMakerFSM FindFsmOnGameObject(GameObject go, string fsmName)
	{
		if (go == null)
			return null;
		foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
			if (fsm.FsmName == fsmName)
				return fsm;
		return null;
	}
}
