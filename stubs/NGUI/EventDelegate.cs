// Stand-in for NGUI's EventDelegate: a callback kept in a list (a tween's onFinished, a toggle's
// onChange), run by Execute; a one-shot one is taken out of its list when it runs.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback m_Callback;

	/// <summary>Taken out of its list the next time the list is executed.</summary>
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		m_Callback = call;
	}

	public bool Execute()
	{
		if (m_Callback == null)
			return false;
		m_Callback();
		return true;
	}

	/// <summary>
	/// Runs the delegates the list holds now, in order. One added while it runs waits for the next
	/// run; one removed while it runs is skipped; a one-shot one leaves the list before it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate ed in list.ToArray())
		{
			if (ed == null || !list.Contains(ed))
				continue;
			if (ed.oneShot)
				list.Remove(ed);
			ed.Execute();
		}
	}

	/// <summary>Adds the callback unless the list already holds it; returns its delegate.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate ed = Find(list, callback);
		if (ed != null)
			return ed;
		ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (ev == null || list.Contains(ev) || Find(list, ev.m_Callback) != null)
			return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	/// <summary>Removes the delegate of this callback (the same method on the same object).</summary>
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		EventDelegate ed = Find(list, callback);
		return ed != null && list.Remove(ed);
	}

	static EventDelegate Find(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null)
			return null;
		foreach (EventDelegate ed in list)
			if (ed != null && Equals(ed.m_Callback, callback))
				return ed;
		return null;
	}
}
