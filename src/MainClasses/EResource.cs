/*
 * The resource kinds, as ordered enum members ending with SIZE.
 */
using UnityEngine;

public enum EResource
{
	GEMS,
	GOLD,
	FOOD,
	MANA,
	POBLATION,
	EXPERIENCE,
	BUILDER,
	SIZE
}
