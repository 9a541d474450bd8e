// Stand-in for Unity's coroutine types (Unity engine): Coroutine, YieldInstruction,
// WaitForSeconds on scaled time, WaitForFixedUpdate, WaitForEndOfFrame and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A scene load or an unload; the stand-in completes it in the frame it starts.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done = true;

		public bool isDone
		{
			get { return m_Done; }
		}
	}

	/// <summary>
	/// A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what it
	/// waits for.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_Frame;
		internal bool m_Done;

		internal void Stop()
		{
			m_Done = true;
			if (m_Owner != null)
				m_Owner.m_Coroutines.Remove(this);
		}

		/// <summary>Runs until the next yield that has to wait.</summary>
		internal void Advance()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Done)
					return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					m_Stack.Push((IEnumerator)current);
					continue;
				}
				m_Wait = current;
				m_Frame = Time.frameCount;
				if (current is WaitForSeconds)
					m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
				return;
			}
		}

		internal enum Phase
		{
			Fixed,
			Update,
			EndOfFrame
		}

		/// <summary>Whether what it waits for has come in this phase of the frame.</summary>
		internal bool Ready(Phase phase)
		{
			object w = m_Wait;
			if (w is WaitForFixedUpdate)
				return phase == Phase.Fixed;
			if (w is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame;
			if (phase != Phase.Update)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= m_WaitUntil;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return Time.frameCount > m_Frame;
		}
	}

	/// <summary>Waits while keepWaiting is true (a web request until it is done).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}
}
