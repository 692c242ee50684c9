/*
 * Declares the two ways to open a big map node, attack and scout.
 */
using UnityEngine;

public class OpenBigMapNodeMode {
    public enum OpenMode {
        Attack,
        Scout
    }

    public OpenBigMapNodeMode(BigMapGraphNode node) {
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
