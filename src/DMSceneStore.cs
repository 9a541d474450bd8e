/*
 * Holds arbitrary objects under string keys in one global dictionary; the getter creates a
 * "SceneStore" GameObject, whose Awake sets _instance before the getter returns it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DMSceneStore : MonoBehaviour
{
	public static DMSceneStore instance {
		get {
			if (_instance == null) {
				new GameObject("SceneStore", typeof(DMSceneStore));
			}
			return _instance;
		}
	}

	private static DMSceneStore _instance = null;
	public Dictionary<string, object> keyStore = new Dictionary<string, object>();

	void Awake()
	{
		_instance = this;
	}
}
