// Part of the Unity engine stand-in (not Unity API): Object.Instantiate. A GameObject is copied
// with its children and components into the scene; a component's fields are copied as Unity
// serializes them (public or [SerializeField] fields of serializable types; all fields of the
// engine's own types), and references inside the copied hierarchy point at the copy. Awake and
// OnEnable then run on the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies in two passes: first the objects and blank components, recording each original
	/// against its copy in one map, then the fields through that map so references point at copies,
	/// with Awake last.
	/// </summary>
	static class Cloner
	{
		static readonly HashSet<string> s_Bookkeeping = new HashSet<string>
		{
			"m_GameObject", "m_Children", "m_Parent", "m_Awoken", "m_OnEnableCalled", "m_Started",
			"m_Coroutines", "m_Destroyed", "m_DestroyQueued", "m_Components", "m_Transform", "m_InScene"
		};

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyObjects(go, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			copy.name = go.name + "(Clone)";
			copy.transform.localPosition = position ?? go.transform.position;
			copy.transform.localRotation = rotation ?? go.transform.rotation;
			copy.transform.localScale = go.transform.localScale;
			Awaken(copy);
			return comp != null ? (Object)map[comp] : copy;
		}

		static GameObject CopyObjects(GameObject go, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(go.name, true);
			copy.m_ActiveSelf = go.m_ActiveSelf;
			copy.tag = go.tag;
			copy.layer = go.layer;
			map[go] = copy;
			map[go.transform] = copy.transform;
			if (parent != null)
				copy.transform.Attach(parent);
			foreach (Component c in go.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in go.transform.m_Children)
				CopyObjects(child.gameObject, copy.transform, map);
			return copy;
		}

		static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components.ToArray())
				Engine.Awaken(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				Awaken(child.gameObject);
		}

		static bool IsEngineType(Type t)
		{
			return t.Namespace == "UnityEngine";
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (s_Bookkeeping.Contains(f.Name) || f.IsInitOnly && !engine)
						continue;
					if (!engine && !(f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false)))
						continue;
					if (!engine && !Serializable(f.FieldType))
						continue;
					object value;
					if (CopyValue(f.GetValue(from), map, engine, out value))
						f.SetValue(to, value);
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType)
				return true;
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
				return typeof(Object).IsAssignableFrom(t);
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) || IsEngineType(t);
		}

		/// <summary>The copy of one field's value; false when the field keeps its new default.</summary>
		static bool CopyValue(object v, Dictionary<object, object> map, bool engine, out object result)
		{
			result = v;
			// A null field of a plain serializable class stays null in this copy, unlike Unity,
			// whose serializer gives such a field a new default instance.
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object)
			{
				object mapped;
				if (map.TryGetValue(v, out mapped))
					result = mapped;
				return true;
			}
			if (v is Delegate)
				return engine;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					CopyValue(src.GetValue(i), map, engine, out e);
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (v is IList && t.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e;
					CopyValue(item, map, engine, out e);
					dst.Add(e);
				}
				result = dst;
				return true;
			}
			if (!Serializable(t))
				return engine;
			// One instance reached from several fields is copied once here and stays shared,
			// unlike Unity, which serializes plain classes inline so each field gets its own copy.
			if (map.ContainsKey(v))
			{
				result = map[v];
				return true;
			}
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			CopyFields(v, copy, map);
			result = copy;
			return true;
		}
	}
}
