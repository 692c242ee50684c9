/*
 * Pairs one frame's sprite with the list of actions to run on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public struct KeyFrame
{
   public Sprite sprite;
   public IList<Action> events;
}
