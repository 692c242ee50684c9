/*
 * Keeps its object across scene loads and flags application shutdown in a static.
 */
using UnityEngine;

public class GameApplication : MonoBehaviour
{
	public static bool quitting;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnApplicationQuit()
	{
		quitting					= true;
	}
}
