using System;
using UnityEngine;

//singleton class for singleton game objects
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T _instance;
	protected SA_Singleton() {}

	private static bool applicationIsQuitting = false;

	[System.Obsolete("instance is deprectaed, plase use Instance instaed")]
	public static T instance {
		get {
			return Instance;
		}
	}

	public static T Instance {
		get {

			// Once the app quits, this stays true, so Instance returns null from then on, even if
			// a new component is added.
			if(applicationIsQuitting) {
				return null;
			}

			if(_instance == null) {
				_instance =  FindObjectOfType(typeof(T)) as T;
				if ( _instance == null ) {

					// With no existing object in the scene, a fresh GameObject named after the
					// type is created to host the component.
					_instance =  new GameObject().AddComponent<T>();
					_instance.gameObject.name = _instance.GetType().Name;

				}
			}
			return _instance;
		}   
	}

	public static bool HasInstance {
		get {
			return !IsDestroyed;
		}
	}

	public static bool IsDestroyed {
		get {
			if(_instance == null) {
				return true;
			} else {
				return false;
			}
		}
	}


	/// <summary>
	/// Clears the cache, so the next Instance finds or creates the object again.
	/// </summary>
	protected virtual void OnDestroy() {
		_instance = null;
	}

	protected virtual void OnApplicationQuit() {
		_instance = null;
		applicationIsQuitting = true;
	}
}
