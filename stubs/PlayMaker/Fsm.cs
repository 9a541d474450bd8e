// Stand-in for PlayMaker's Fsm: a named state machine with its variables and declared events,
// owned by a PlayMakerFSM. The state graph is a scene asset and is not written: nothing runs
// states here. Host-side addition (not PlayMaker API): every event sent to the FSM is recorded
// (LastEvent, SentEvents), enabled or not, and the host may set ActiveStateName.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class Fsm
	{
		[SerializeField] string name = "FSM";
		[SerializeField] FsmVariables variables = new FsmVariables();
		[SerializeField] FsmEvent[] events = new FsmEvent[0];
		MonoBehaviour owner;
		string activeStateName = string.Empty;
		string lastEvent;
		List<string> sentEvents = new List<string>();

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>The component that owns this FSM (a PlayMakerFSM).</summary>
		public MonoBehaviour Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public GameObject GameObject
		{
			get { return owner == null ? null : owner.gameObject; }
		}

		public FsmVariables Variables
		{
			get { return variables; }
			set { variables = value; }
		}

		/// <summary>The events this FSM declares.</summary>
		public FsmEvent[] Events
		{
			get { return events; }
			set { events = value; }
		}

		/// <summary>The current state's name; the host sets it, as no state graph runs here.</summary>
		public string ActiveStateName
		{
			get { return activeStateName; }
			set { activeStateName = value; }
		}

		/// <summary>Host-side: the name of the last event sent to this FSM, or null.</summary>
		public string LastEvent
		{
			get { return lastEvent; }
		}

		/// <summary>Host-side: the names of the events sent to this FSM, oldest first.</summary>
		public List<string> SentEvents
		{
			get { return sentEvents; }
		}

		/// <summary>Sends an event to this FSM; a null or unnamed event sends nothing.</summary>
		public void Event(FsmEvent fsmEvent)
		{
			if (!FsmEvent.IsNullOrEmpty(fsmEvent))
				Event(fsmEvent.Name);
		}

		public void Event(string fsmEventName)
		{
			if (string.IsNullOrEmpty(fsmEventName))
				return;
			lastEvent = fsmEventName;
			sentEvents.Add(fsmEventName);
		}

		/// <summary>Sends an event to the FSMs the target names (this FSM when it is null).</summary>
		public void Event(FsmEventTarget eventTarget, string fsmEventName)
		{
			if (eventTarget == null || eventTarget.target == FsmEventTarget.EventTarget.Self)
			{
				Event(fsmEventName);
				return;
			}
			if (eventTarget.target == FsmEventTarget.EventTarget.FsmComponent)
			{
				if (eventTarget.fsmComponent != null)
					eventTarget.fsmComponent.SendEvent(fsmEventName);
				return;
			}
			GameObject go = GetOwnerDefaultTarget(eventTarget.gameObject);
			if (go == null)
				return;
			foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
				if (eventTarget.target == FsmEventTarget.EventTarget.GameObject || fsm.FsmName == eventTarget.fsmName.Value)
					fsm.SendEvent(fsmEventName);
		}

		/// <summary>This FSM's GameObject, or the one the option specifies; null for none.</summary>
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null)
				return null;
			if (ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
				return GameObject;
			return ownerDefault.GameObject == null ? null : ownerDefault.GameObject.Value;
		}

		public FsmFloat GetFsmFloat(string varName)
		{
			return variables.FindFsmFloat(varName);
		}

		public FsmInt GetFsmInt(string varName)
		{
			return variables.FindFsmInt(varName);
		}

		public FsmString GetFsmString(string varName)
		{
			return variables.FindFsmString(varName);
		}
	}

	[Serializable]
	public class FsmEvent
	{
		[SerializeField] string name;

		FsmEvent()
		{
		}

		public FsmEvent(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public static bool IsNullOrEmpty(FsmEvent fsmEvent)
		{
			return fsmEvent == null || string.IsNullOrEmpty(fsmEvent.name);
		}
	}

	/// <summary>Where Fsm.Event(FsmEventTarget, string) sends: this FSM, every FSM on a GameObject,
	/// the FSM of a name on a GameObject, or one PlayMakerFSM.</summary>
	[Serializable]
	public class FsmEventTarget
	{
		public enum EventTarget
		{
			Self,
			GameObject,
			GameObjectFSM,
			FsmComponent
		}

		public EventTarget target;
		public FsmOwnerDefault gameObject = new FsmOwnerDefault();
		public FsmString fsmName = string.Empty;
		public PlayMakerFSM fsmComponent;
	}

	public enum OwnerDefaultOption
	{
		UseOwner,
		SpecifyGameObject
	}

	[Serializable]
	public class FsmOwnerDefault
	{
		[SerializeField] OwnerDefaultOption ownerOption;
		[SerializeField] FsmGameObject gameObject = new FsmGameObject();

		public OwnerDefaultOption OwnerOption
		{
			get { return ownerOption; }
			set { ownerOption = value; }
		}

		public FsmGameObject GameObject
		{
			get { return gameObject; }
			set { gameObject = value; }
		}
	}
}
