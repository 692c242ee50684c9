using UnityEngine;
using UnityEngine.UI;

// hides what the hierarchy draws without deactivating its objects, so their scripts keep running
public class SwapVisibilityHelper
{
	private bool _visible;

	public SwapVisibilityHelper(bool visible)
	{
		_visible = visible;
	}

	public void setVisible(Transform root, bool visible)
	{
		if (_visible == visible)
		{
			return;
		}
		_visible = visible;
		setVisibleRecursive(root, visible);
	}

	public static void setVisibleRecursive(Transform root, bool visible)
	{
		foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = visible;
		}
		foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(true))
		{
			graphic.enabled = visible;
		}
	}
}
