/*
 * The checks that ComparationUtils can make between two values.
 */
using UnityEngine;

public enum Comparation
{
	equal,
	lessOrEqual
}
