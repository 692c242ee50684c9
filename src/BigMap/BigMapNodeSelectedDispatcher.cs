/*
 * A singleton that, for any node it is asked to select and dispatch, builds a PVE node-selected
 * object; Awake turns off its per-frame updates.
 */
using UnityEngine;

public class BigMapNodeSelectedDispatcher : Singleton<BigMapNodeSelectedDispatcher>
{
	public enum OpenMode
	{
		Attack,
		Scout
	}

	BigMapGraphNode node;
	BigMapNodeInfo nodeInfo;
	bool isPVE;

	void Awake()
	{
		this.useGUILayout = false;
		enabled = false;
	}

	public void selectAndDispatch(BigMapGraphNode node)
	{
		new PVEBigMapNodeSelected(node);
	}
}
