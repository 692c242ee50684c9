/*
 * Transform extension helpers: a depth-first search by name, visibility and sorting-layer changes
 * over a whole hierarchy, and 2D position and scale shortcuts.
 */
using UnityEngine;

public static class Extensions
{
	public static Transform Search(this Transform target, string name)
	{
		// Pre-order: target itself is checked first, then each child subtree in order, and the
		// first match wins.
		if (target.name == name)
		{
			return target;
		}
		for (int i = 0; i < target.childCount; i++)
		{
			Transform result = Search(target.GetChild(i), name);
			if (result != null)
			{
				return result;
			}
		}
		return null;
	}

	public static T Search<T>(this Transform target, string name) where T : Component
	{
		Transform found = Search(target, name);
		// Null when no transform has the name or it lacks a T component.
		return found == null ? null : found.GetComponent<T>();
	}

	public static void setVisibleRecursive(this Transform target, bool visible)
	{
		SwapVisibilityHelper.setVisibleRecursive(target, visible);
	}

	public static void setLayerAndOrderRecursive(this Transform target, string layerName)
	{
		// true includes inactive children.
		foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingLayerName = layerName;
		}
	}

	public static Vector2 getPosition(this Transform target)
	{
		// The implicit Vector3 to Vector2 conversion drops z.
		return target.position;
	}

	public static void setPosition(this Transform target, Vector2 position)
	{
		CSTransform.setPosition(target, position);
	}

	public static Vector2 getLocalPosition(this Transform target)
	{
		return target.localPosition;
	}

	public static void setLocalPosition(this Transform target, float x, float y)
	{
		CSTransform.setLocalPosition(target, x, y);
	}

	public static void setLocalScaleXY(this Transform target, float scale)
	{
		// The same scale goes to x and y.
		CSTransform.setScale(target, scale, scale);
	}

	public static void setScale(this Transform target, float x, float y, float z)
	{
		target.localScale = new Vector3(x, y, z);
	}
}
