// Stand-in for PlayMaker's FsmStateAction: the base of an action in an FSM state. The host runs an
// action by setting its Fsm and calling Reset, then OnEnter, OnUpdate (each frame until Finished)
// and OnExit, as a running state would.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class FsmStateAction
	{
		Fsm m_Fsm;
		bool m_Enabled = true;
		bool m_Finished;

		public Fsm Fsm
		{
			get { return m_Fsm; }
			set { m_Fsm = value; }
		}

		/// <summary>The GameObject of the FSM that runs this action.</summary>
		public GameObject Owner
		{
			get { return m_Fsm == null ? null : m_Fsm.GameObject; }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool Finished
		{
			get { return m_Finished; }
			set { m_Finished = value; }
		}

		/// <summary>Marks the action done; the state stops updating it.</summary>
		public void Finish()
		{
			m_Finished = true;
		}

		public virtual void Reset()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		/// <summary>An error text for the editor; empty when the action is set up right.</summary>
		public virtual string ErrorCheck()
		{
			return string.Empty;
		}

		public void LogWarning(string text)
		{
			Debug.LogWarning(text);
		}

		public void LogError(string text)
		{
			Debug.LogError(text);
		}
	}
}
