/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class UnitButton : MonoBehaviour {

}
