/*
 * GUIArrow subtype whose init only runs the base init.
 */
using UnityEngine;

public class GUIArrowScreen : GUIArrow
{
    public override void init()
    {
        base.init();
    }



}
