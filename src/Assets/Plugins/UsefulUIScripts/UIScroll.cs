/*
 * Derives from ScrollRect and adds nothing, so it behaves exactly like ScrollRect.
 */
using UnityEngine.UI;

public class UIScroll : ScrollRect {
	
}
