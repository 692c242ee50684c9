/*
 * Builds the candidate cells an attacking unit may stand on around a target, and the Bezier setup
 * for a projectile's arc. Position lists come from the point database, keyed by requester width,
 * attack range and target width. They can also be generated on a grid: neighbours at range 1 or an
 * ellipse beyond that. The generated lists are then rebased so each index is relative to the
 * target's lower-left cell. A curve gets two control points at one and two thirds of the straight
 * path, both lifted by a height taken from the distance in tiles, and its length and start angle
 * are measured relative to the start position.
 */
using Cocos2D;
using UnityEngine;
using System.Collections.Generic;

/**
 * This class generations several elements used in tactical positioning on a BattleMap.
 * The Generator does 2 tasks: 
 *	1) Creates a NodeIndexMapping2 which contains all the possible points where a unit could be placed when atacking an object/unit
 *	2) Generate BezierCurvePoints that stores bezier curve configuration for any projectile attack from a position to another
 */
public class Generator
{
    public PointDb pointDb;
    public QueryLibrary queryLibrary;

    public Generator(PointDb pointDb, QueryLibrary queryLibrary)
    {
        this.pointDb = pointDb;
        this.queryLibrary = queryLibrary;
    }

    public void init()
    {
    }

    public List<PointMetadata> generatePointMTD(Query query)
    {
        // The float range is truncated to int, and the indexer throws if the query lacks this key;
        // only widths are passed, so heights play no part in choosing the list.
        int range = (int)query.genericFloatDic["attack_range_spots_from_attentionTarget"];
        int requesterW = query.entityRequester.cellsCollW;
        int targetW = query.entityTarget.cellsCollW;

        return pointDb.retrieveNormalizedPointMTDs(requesterW, range, targetW);
    }

    private List<PointMetadata> generatePointMTDs(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
    {
        // Range 1 asks for cells next to the target footprint, and any larger range uses the
        // ellipse, so a range of 0 or below is caught only by this assert.
        DebugUtils.Assert(ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
        List<PointMetadata> pMTDs = null;

        if (ownerRange == 1)
        {
            pMTDs = GridExtensions.getNeighboursOf(grid, lowerLeftCell, targetWidth, targetHeight,
                ownerWidth, ownerHeight, true, 30);
        }
        else
        {

            pMTDs = GridExtensions.getEllipseOf(grid, lowerLeftCell, targetWidth, targetHeight, ownerWidth, ownerHeight, ownerRange);
        }

        return pMTDs;
    }

    /*
     * Generates a set of points from a lowerLeftCell in a square 'fashion' at a given range
     * The result set of cells represent the cells the Entity can be placed while attacking another Entity (example: Attack Red guard).
     */
    public List<PointMetadata> generateNormalizedPointMTDs(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
    {
        DebugUtils.Assert(ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
        List<PointMetadata> pMTDs = generatePointMTDs(grid, lowerLeftCell, targetWidth, targetHeight, ownerRange, ownerWidth, ownerHeight);

        List<PointMetadata> normalizedPointMTDs = new List<PointMetadata>();
        if (pMTDs != null)
        {
            // Row-major index of the target's lower-left cell. Example: cell (3,2) on a 10-column
            // grid gives 23, so a point at index 45 is stored as 22, and adding the target's own
            // index back restores the absolute cell on a grid of that width.
            int lowerIndexPoint = lowerLeftCell.y * grid.nCols + lowerLeftCell.x;

            //Normalize
            for (int ptIdx = 0; ptIdx < pMTDs.Count; ptIdx++)
            {
                // This changes each element itself rather than a copy, so the same objects end up
                // in both lists; a null result from generation yields an empty list.
                pMTDs[ptIdx].normalizedIndx -= lowerIndexPoint;
                normalizedPointMTDs.Add(pMTDs[ptIdx]);
            }
        }
        return normalizedPointMTDs;
    }

    public CCBezierConfig generateBezierCurve(ProjectileModel projModel, Vector2 startPos, Vector2 endPos, GridSpace gridSpace, float maxTiles = 6, int lenPoints = 2)
    {
        //Get the mid-points, each end of the mid-point will be moved up and down 
        Vector2 distance = endPos - startPos;
        Vector2 o2vec2 = startPos + (distance / 3);
        Vector2 o3vec2 = startPos + (distance / 3) * 2;

        float tilePercGridSpaceX = 1.0f / gridSpace.tileSizeX;
        float tilePercGridSpaceY = 1.0f / gridSpace.tileSizeY;
        // maxTiles divided by (1 / tileSize) equals maxTiles * tileSize. With 32-unit tiles and
        // maxTiles 6, a distance of 192 units gives a variation of 1 on that axis.
        float tilesToDistanceX = maxTiles / tilePercGridSpaceX;
        float tilesToDistanceY = maxTiles / tilePercGridSpaceY;

        //Calculate curve incline.
        float varx = distance.x / tilesToDistanceX;
        float vary = distance.y / tilesToDistanceY;

        float fastSqrtMag = Utils.fastSqrt(varx * varx + vary * vary);
        float fastSqrtTouple = 0;
        // A HeightMult of zero falls back to the unscaled magnitude, so the arc height is zero
        // only when start and end coincide.
        if (projModel.HeightMult != 0)
        {
            fastSqrtTouple = fastSqrtMag * projModel.HeightMult;
        }
        else
        {
            fastSqrtTouple = fastSqrtMag;
        }

        CCBezierConfig bezierConfig = new CCBezierConfig();
        bezierConfig.ControlPoint1 = new Vector2(o2vec2.x, o2vec2.y + fastSqrtTouple);
        bezierConfig.ControlPoint2 = new Vector2(o3vec2.x, o3vec2.y + fastSqrtTouple);
        bezierConfig.EndPosition = endPos;
        // The length and angle helpers treat the curve origin as zero, so they receive control and
        // end points shifted by startPos.
        CCBezierConfig relConfig = new CCBezierConfig();
        relConfig.ControlPoint1 = bezierConfig.ControlPoint1 - startPos;
        relConfig.ControlPoint2 = bezierConfig.ControlPoint2 - startPos;
        relConfig.EndPosition = endPos - startPos;
        bezierConfig.nPointsLen = getBezierCurveLength(relConfig, lenPoints);
        bezierConfig.startAngleD = getBezierStartAngleD(relConfig);

        return bezierConfig;
    }

    private float getBezierCurveLength(CCBezierConfig bezConfig, int nPoints = 2)
    {
        //Calculate the length of the curve
        Vector2 prevPt;
        Vector2 curPt;
        Vector2 curveOriginPt;
        float dif = 1f / nPoints;
        float bezierCurveLen = 0;

        // The extra half step keeps x = 1 in the loop despite float rounding; with nPoints 2 the
        // samples are 0, 0.5 and 1.
        float bezierLimit = 1 + dif / 2;

        curPt = new Vector2();
        curveOriginPt = new Vector2();
        prevPt = new Vector2();

        for (float x = 0; x <= bezierLimit; x += dif)
        {
            float curveOriginX = 0;
            float controlPoint1X = bezConfig.ControlPoint1.x;
            float controlPoint2X = bezConfig.ControlPoint2.x;
            float endPositionX = bezConfig.EndPosition.x;

            float curveOriginY = 0;
            float controlPoint1Y = bezConfig.ControlPoint1.y;
            float controlPoint2Y = bezConfig.ControlPoint2.y;
            float endPositionY = bezConfig.EndPosition.y;

            float xBezier = CCBezierBy.bezierat(curveOriginX, controlPoint1X, controlPoint2X, endPositionX, x);
            float yBezier = CCBezierBy.bezierat(curveOriginY, controlPoint1Y, controlPoint2Y, endPositionY, x);
            curPt.Set(curveOriginPt.x + xBezier, curveOriginPt.y + yBezier);

            // prevPt starts at the origin, which equals the first sample, so the first segment
            // adds nothing. The total is the sum of chord lengths between samples, not the exact
            // arc length.
            bezierCurveLen += Vector2Utils.fastMagnitude(prevPt.x, prevPt.y, curPt.x, curPt.y);

            prevPt = curPt;
        }

        return bezierCurveLen;
    }

    private float getBezierStartAngleD(CCBezierConfig bezConfig)
    {
        float curveOriginX2 = 0;
        float controlPoint1X2 = bezConfig.ControlPoint1.x;
        float controlPoint2X2 = bezConfig.ControlPoint2.x;
        float endPositionX2 = bezConfig.EndPosition.x;

        float curveOriginY2 = 0;
        float controlPoint1Y2 = bezConfig.ControlPoint1.y;
        float controlPoint2Y2 = bezConfig.ControlPoint2.y;
        float endPositionY2 = bezConfig.EndPosition.y;

        // The start direction is taken from the curve point at t = 0.05, measured from the origin.
        float xBezier2 = CCBezierBy.bezierat(curveOriginX2, controlPoint1X2, controlPoint2X2, endPositionX2, 0.05f);
        float yBezier2 = CCBezierBy.bezierat(curveOriginY2, controlPoint1Y2, controlPoint2Y2, endPositionY2, 0.05f);

        float angle = Mathf.Atan2(yBezier2, xBezier2);
        // 57.295 approximates 180/π, turning radians into degrees. Negative angles are wrapped so
        // the result lies in [0, 360); a direction pointing straight down gives 270.
        float angle2 = angle * 57.295f;

        if (angle2 < 0)
            angle2 = angle2 + 360;

        return angle2;
    }
}
