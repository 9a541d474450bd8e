// Part of the Unity engine stand-in (not Unity API): calls a behaviour's method by name, as
// Unity does for SendMessage, Invoke, StartCoroutine(string) and the lifecycle messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> s_Cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (s_Cache.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			s_Cache[key] = found;
			return found;
		}

		static MethodInfo Pick(Type type, string name, object value, bool withValue)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
					none = none ?? m;
				else if (withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					return m;
			}
			return none;
		}

		/// <summary>Calls the method; an exception inside it is logged, as the engine does.</summary>
		internal static object Call(Component target, string name, object value, bool withValue)
		{
			MethodInfo m = Pick(target.GetType(), name, value, withValue);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return null;
		}

		/// <summary>SendMessage to every behaviour of an active object; true when one received it.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy || string.IsNullOrEmpty(name))
				return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed || Pick(c.GetType(), name, value, true) == null)
					continue;
				received = true;
				Call(c, name, value, true);
			}
			return received;
		}
	}
}
