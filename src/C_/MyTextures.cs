/*
 * Four named members, numbered 0 to 3 in declaration order.
 */
using UnityEngine;

public enum MyTextures {   
    play,
	t_share,
	f_share,
	b_share
}
