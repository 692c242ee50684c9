using Cocos2D;
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Stores a bezier curve configuration for several projectiles travelling from a defined origin (a tile) to several destinations (other tiles)
 */
public class BezierCurveDb
{
    private IDictionary<string, Dictionary<Point, CCBezierConfig>> bezierConfigs;

    public BezierCurveDb()
    {
        bezierConfigs = new Dictionary<string, Dictionary<Point, CCBezierConfig>>();
    }

    /**
    *	projName, the name for this map
    *	toEnd, the cell at which the bezier curve ends
    */
    public void saveBezierConfig(String projName, Point toEnd, CCBezierConfig bezier)
    {
        Dictionary<Point, CCBezierConfig> bezierPts = null;
        if (bezierConfigs.TryGetValue(projName, out bezierPts))
        {
            if (!bezierPts.ContainsKey(toEnd))
                bezierPts.Add(toEnd, bezier);
        }
        else
        {
            bezierPts = new Dictionary<Point, CCBezierConfig>(1);
            bezierPts.Add(toEnd, bezier);
            bezierConfigs.Add(projName, bezierPts);
        }
    }

    public CCBezierConfig getBezierConfig(String projName, Point toEnd)
    {
        Dictionary<Point, CCBezierConfig> bezierPts = null;
        CCBezierConfig bezier;
        if (bezierConfigs.TryGetValue(projName, out bezierPts) && bezierPts.TryGetValue(toEnd, out bezier))
        {
            return bezier;
        }
        else
            return default(CCBezierConfig);
    }

    public IDictionary<Point, CCBezierConfig> getAllBezierConfig(String projName)
    {
        return bezierConfigs[projName];
    }

    public void clear()
    {
        bezierConfigs.Clear();
    }
}
