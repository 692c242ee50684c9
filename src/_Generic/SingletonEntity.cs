/*
 * Adds nothing to Singleton; it gives the same cached lookup of T.
 */
using UnityEngine;

public class SingletonEntity<T> : Singleton<T> where T : MonoBehaviour
{
}
