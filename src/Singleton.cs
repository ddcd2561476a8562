/*
 * Generic single-instance base for MonoBehaviours. Instance returns the one live component of type
 * T: the one registered in its Awake, else one found in the loaded scenes, else a new object named
 * "(singleton) T" is made with the component on it and kept across scene loads. Once the instance
 * is destroyed while the application quits, Instance returns null instead of making a new one.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	private static object _lock = new object();
	private static bool _applicationIsQuitting = false;

	protected Singleton()
	{
	}

	public static T Instance
	{
		get
		{
			if (_applicationIsQuitting)
			{
				return null;
			}

			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();

					if (_instance == null)
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) " + typeof(T).ToString();
						DontDestroyOnLoad(singleton);
					}
				}

				return _instance;
			}
		}
	}

	/// <summary>
	/// Registers an instance that was created by a scene or by AddComponent before anyone asked.
	/// Returns false when another instance already holds the place.
	/// </summary>
	protected bool RegisterInstance(T instance)
	{
		lock (_lock)
		{
			if (_instance != null && _instance != instance)
			{
				return false;
			}
			_instance = instance;
			_applicationIsQuitting = false;
			return true;
		}
	}

	protected virtual void OnApplicationQuit()
	{
		_applicationIsQuitting = true;
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
