/*
 * Finds the loaded object of type T on first use and caches it; instance is an alias.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
				_instance = (T)FindObjectOfType(typeof(T));
			return _instance;
		}
	}

	public static T instance
	{
		get { return Instance; }
	}
}
