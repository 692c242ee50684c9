using UnityEngine;

/// <summary>
/// Tells the objects being destroyed whether the application is quitting
/// </summary>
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
