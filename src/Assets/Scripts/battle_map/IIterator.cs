/*
 * An iterator contract: hasNext tells whether next can return another object.
 */
using UnityEngine;

public interface IIterator
{
	bool hasNext();
	object next();
}
