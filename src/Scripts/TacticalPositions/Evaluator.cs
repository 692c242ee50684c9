using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Evaluates the positions to find the cell that satisfies the requirements inside the query and
 * returns the PointMetadata that referes to it
 */
public class Evaluator
{
    TacticalPositionSystem TPSystem;

    HrchyAttackRangeHelper.RangePackage rangePackCached;
    int rangePackIDCached;
    private PointDb pointDb;

    public Evaluator(TacticalPositionSystem TPSystem, PointDb pointDb)
    {
        this.TPSystem = TPSystem;
        this.pointDb = pointDb;
    }

    public PointMetadata evaluatePMTD(Grid grid, List<PointMetadata> pointMTDGroup, Query query)
    {
        IDictionary<string, float> genericDic = query.genericFloatDic;
        IDictionary<string, bool> genericBoolDic = query.genericBoolDic;
        IDictionary<string, short> genericShortDic = query.genericShortDic;

        ConditionFilter condFilter = createConditionFilter(genericDic, genericBoolDic, genericShortDic);
        WeightFilter weightFilter = createWeightFilter(genericDic, genericBoolDic);

        Unit requester = (Unit)query.entityRequester;
        bool takeAccountRange = requester.getPathPlanner().getUnitTermPolices().takeAccountRanges();

        if (takeAccountRange && query.entityTarget.getCommonModel().getTID().isAnyBuilding())
        {
            int rangePackID = getRangePackID(query);
            if (rangePackID != -1 && rangePackID != 0)
            {
                return filterByPackID(grid, pointMTDGroup, query, condFilter, weightFilter, genericShortDic, query.genericFloatDic);
            }
        }

        return filterByDist(grid, pointMTDGroup, query, condFilter, weightFilter, genericShortDic, query.genericFloatDic);
    }

    private int getRangePackID(Query query)
    {
        rangePackIDCached = -1;
        IDictionary<int, Dictionary<int, HrchyAttackRangeHelper.RangePackage>> buildingToRPackL0 = TPSystem.getHrchAttackRangeHelper().getBuildingToRangePack();
        Dictionary<int, HrchyAttackRangeHelper.RangePackage> buildingToRPack;
        if (buildingToRPackL0.TryGetValue(query.entityTarget.getID(), out buildingToRPack))
        {
            Unit requester = (Unit)query.entityRequester;
            int range = requester.unitModel.AttackRange;
            if (buildingToRPack.TryGetValue(range, out rangePackCached))
            {
                Point rangeTIDFound = requester.getPathPlanner().rangeTIDFound;
                byte packID;
                if (rangePackCached.tryGetValue(rangeTIDFound, out packID))
                {
                    rangePackIDCached = packID;
                }
            }
        }
        return rangePackIDCached;
    }

    /**
     * Gets the Condition Filter out of the genericDic and genericBoolDic
     * This Condition filter is a merge out of all the Condition filters found
     * in the dictionaries
     */
    private ConditionFilter createConditionFilter(IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic, IDictionary<string, short> genericShortDic)
    {
        ConditionFilter condFilter = ConditionFilter.none;

        bool emptyForPuppet = false;
        genericBoolDic.TryGetValue("empty_for_puppet", out emptyForPuppet);
        if (emptyForPuppet)
            condFilter |= ConditionFilter.empty_for_puppet;

        short sides_from_attentionTarget = 0;
        if (genericShortDic.TryGetValue("sides_from_attentionTarget", out sides_from_attentionTarget))
        {
            condFilter |= (ConditionFilter)sides_from_attentionTarget;
        }

        return condFilter;
    }

    private WeightFilter createWeightFilter(IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic)
    {
        WeightFilter weightFilter = WeightFilter.none;
        float distance_from_puppet = 0;
        genericDic.TryGetValue("distance_from_puppet", out distance_from_puppet);
        if (distance_from_puppet < 0)
            weightFilter = WeightFilter.min_distance_from_puppet;
        else if (distance_from_puppet > 0)
            weightFilter = WeightFilter.max_distance_from_puppet;

        return weightFilter;
    }

    /**
     * Tries to find the optimal cell by searching the pointMTDs taking 
     * account only the distance value between cells
     */
    public PointMetadata filterByDist(Grid grid, List<PointMetadata> pointMTDs, Query query, ConditionFilter conditionFilter, WeightFilter weightFilter, IDictionary<string, short> genericShortDic, IDictionary<string, float> genericFloatDic)
    {
        BattleMapGameEntity requester = query.entityRequester;
        BattleMapGameEntity target = query.entityTarget;
        Point targetPos = new Point();
        if (target.getCommonModel().getTID().isAnyBuilding())
        {
            targetPos = ((Building)target).getBlockingPivotCell();
        }
        else
        {
            targetPos = target.cell;
        }
        int reqCellCollW = requester.cellsCollW;
        int reqCellCollH = requester.cellsCollH;
        int targetCellColSizeW = target.cellsCollW;
        int targetCellColSizeH = target.cellsCollH;
        Point pointCell = new Point();

        bool emptyForPuppet = isEmptyForPuppet(conditionFilter);

        Side sidesAttentionTarget = (Side)genericShortDic["sides_from_attentionTarget"];
        int indx1 = 0;
        int pointMTDsCount = pointMTDs.Count;

        int pointsPerSide = (pointMTDsCount - (targetCellColSizeW * 2 + targetCellColSizeH * 2 + 4)) / 4 + 1;

        Side curSide = requester.cell.isAtSideOfOther(reqCellCollW, reqCellCollH, targetPos, targetCellColSizeW, targetCellColSizeH);

        bool notifyWhenCentralSidePoint = true; //When true, a Central Side Point means the middle point of the N/W/E/S sides

        switch (curSide)
        {
            case Side.bottom_side:  //South Bottom
                {
                    //Is at South
                    // - Centered at South-Bottom
                    //According to the position of the requester entity, Side.SotuhBottom is a point to be evaluated.
                    //To find Index1 start by Side.SouthBottomIndex and search the +- those results
                    indx1 = pointsPerSide + UnityEngine.Mathf.Abs(targetPos.x - requester.cell.x);
                    break;
                }
            case Side.left_side: // West Left
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH -
                        UnityEngine.Mathf.Abs(targetPos.y - requester.cell.y - requester.cellsCollH);
                    break;
                }
            case Side.right_side: // East Right
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide +
                        UnityEngine.Mathf.Abs(targetPos.y - requester.cell.y); 
                    break;
                }
            case Side.top_side: // North Top
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW -
                        UnityEngine.Mathf.Abs(targetPos.x - requester.cell.x - requester.cellsCollW);
                    break;
                }
            case Side.bottom_left_side:
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at South-West
                    //- SouthBottom indx + pointsPerSide /2
                    indx1 = pointsPerSide / 2;
                    break;
                }
            case Side.bottom_right_side:
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at South-East
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide / 2;
                    break;
                }
            case Side.top_left_side: // North West Left
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at North-West
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW + pointsPerSide / 2;
                    break;
                }
            case Side.top_right_side: // North East Right
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at North-East
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide / 2; 
                    break;
                }
        }

        int pointIndx1 = indx1;
        if (pointIndx1 < 0)
            pointIndx1 = pointMTDsCount - 1;
        if (pointIndx1 >= pointMTDsCount)
            pointIndx1 = pointMTDsCount - 1;

        int pointIndx2 = indx1 + 1;
        if (pointIndx2 >= pointMTDsCount)
            pointIndx2 = 0; 

        int distance1 = int.MaxValue;
        int distance2 = int.MaxValue;
        bool foundPointIndx1End = false;
        bool foundPointIndx2End = false;
        bool foundPoint = false;

        int indxToUse1 = -1;
        int indxToUse2 = -1;
        int targetIndex = GridExtensions.cellToIndx(targetPos, Constants.BATTLE_MAP_GRID_SPACE);
        Dictionary<int, PointProperties> targetPointProperties = pointDb.getPointProperties(target.getID());

        while (pointIndx1 != pointIndx2 && (!foundPointIndx1End || !foundPointIndx2End))
        {
            while (distance1 <= distance2 && (!foundPointIndx1End && pointIndx1 != pointIndx2))
            { //Go until you found a valid point to use and the other isn't closer yet
                //Get the Node that correspondes to this index. By converting the NodeIndexMapping into a int matrix
                //Only need to do one conversion from one grid space1 point (our target) to any other grid space point. Then just by
                //summing or substracting the index we can still get the correct converted cells.
                PointMetadata pMTD = pointMTDs[pointIndx1];
                if (targetPointProperties[pMTD.normalizedIndx].state == PointProperties.STATE_EMPTY)
                {
                    if ((short)pMTD.side == (short)(((short)pMTD.side) & ((short)sidesAttentionTarget)))
                    {
                        GridExtensions.indxToCell(ref pointCell, pMTD.normalizedIndx + targetIndex, Constants.BATTLE_MAP_GRID_SPACE);

                        int curDistance1 = requester.cell.distSq(pointCell);
                        if (curDistance1 < distance1)
                        { //If this distance is lower than the lowest one, take it as valid

                            if (!emptyForPuppet || !GridExtensions.areCellsObstructed(grid, pointCell.x, pointCell.y, requester.cellsCollW, requester.cellsCollH, TID.ANY))
                            {
                                indxToUse1 = pointIndx1;
                                distance1 = curDistance1;
                                foundPoint = true;
                                if (notifyWhenCentralSidePoint) { break; } //Found but we want a centered side point?
                                //... then we don't need to check rest of the points. Rest are further away than this
                                if (foundPointIndx2End) //Every possible point was found
                                {
                                    foundPointIndx1End = true;
                                }
                            }
                        }
                        else
                        { //If this distance is higher than idLowestIndx1. Now every possible distance that
                            foundPointIndx1End = true; //is higher has been already checked. So stop ;)
                        }
                    }
                }

                --pointIndx1;
                if (pointIndx1 < 0)
                    pointIndx1 = pointMTDsCount - 1;
            }

            while ((distance2 <= distance1 || !foundPointIndx2End || distance2 == int.MaxValue) && (!foundPointIndx2End && pointIndx1 != pointIndx2))
            {
                PointMetadata pMTD = pointMTDs[pointIndx2];
                if (targetPointProperties[pMTD.normalizedIndx].state == PointProperties.STATE_EMPTY)
                {
                    if ((short)pMTD.side == (short)(((short)pMTD.side) & ((short)sidesAttentionTarget)))
                    {
                        GridExtensions.indxToCell(ref pointCell, pMTD.normalizedIndx + targetIndex, Constants.BATTLE_MAP_GRID_SPACE);

                        int curDistance2 = requester.cell.distSq(pointCell);

                        if (curDistance2 < distance2)
                        {
                            if (!emptyForPuppet || !GridExtensions.areCellsObstructed(grid, pointCell.x, pointCell.y, requester.cellsCollW, requester.cellsCollH, TID.ANY))
                            {
                                indxToUse2 = pointIndx2;
                                distance2 = curDistance2;
                                foundPoint = true;
                                if (notifyWhenCentralSidePoint) { break; } //Found but we want a centered side point?
                            }
                        }
                        else
                        {
                            foundPointIndx2End = true;
                        }
                    }
                }

                pointIndx2++;
                if (pointIndx2 >= pointMTDsCount)
                    pointIndx2 = 0;
            }

            if (foundPoint && notifyWhenCentralSidePoint)
            { //Found but we want a centered side point, so stop searching
                break;
            }
        }

        if (foundPoint)
        {
            if (distance1 < distance2)
            {
                return pointMTDs[indxToUse1];
            }
            else
            {
                return pointMTDs[indxToUse2];
            }
        }

        return null;
    }

    /**
     * Tries to find the optimal cell based on a secondary look up into a PackRange object.
     * it searches the pointMTDs taking account distance and if the point exists in the func tree of TID
     */
    public PointMetadata filterByPackID(Grid grid, List<PointMetadata> pointMTDs, Query query, ConditionFilter conditionFilter, WeightFilter weightFilter, IDictionary<string, short> genericShortDic, IDictionary<string, float> genericFloatDic)
    {
        BattleMapGameEntity requester = query.entityRequester;
        BattleMapGameEntity target = query.entityTarget;
        Point targetPos = ((Building)target).getBlockingPivotCell();

        int reqCellCollW = requester.cellsCollW;
        int reqCellCollH = requester.cellsCollH;
        int targetCellColSizeW = target.cellsCollW;
        int targetCellColSizeH = target.cellsCollH;
        Point pointCell = new Point();

        bool emptyForPuppet = isEmptyForPuppet(conditionFilter);
        Side sidesAttentionTarget = (Side)genericShortDic["sides_from_attentionTarget"];
        int indx1 = 0;
        int pointMTDsCount = pointMTDs.Count;

        int pointsPerSide = (pointMTDsCount - (targetCellColSizeW * 2 + targetCellColSizeH * 2 + 4)) / 4 + 1;

        Side curSide = requester.cell.isAtSideOfOther(reqCellCollW, reqCellCollH, targetPos, targetCellColSizeW, targetCellColSizeH);

        bool notifyWhenCentralSidePoint = true; //When true, a Central Side Point means the middle point of the N/W/E/S sides

        switch (curSide)
        {
            case Side.bottom_side:  //South Bottom
                {
                    //Is at South
                    // - Centered at South-Bottom
                    //According to the position of the requester entity, Side.SotuhBottom is a point to be evaluated.
                    //To find Index1 start by Side.SouthBottomIndex and search the +- those results
                    indx1 = pointsPerSide + UnityEngine.Mathf.Abs(targetPos.x - requester.cell.x);
                    break;
                }
            case Side.left_side: // West Left
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH -
                        UnityEngine.Mathf.Abs(targetPos.y - requester.cell.y - requester.cellsCollH);
                    break;
                }
            case Side.right_side: // East Right
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide +
                        UnityEngine.Mathf.Abs(targetPos.y - requester.cell.y);
                    break;
                }
            case Side.top_side: // North Top
                {
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW -
                        UnityEngine.Mathf.Abs(targetPos.x - requester.cell.x - requester.cellsCollW);
                    break;
                }
            case Side.bottom_left_side:
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at South-West
                    //- SouthBottom indx + pointsPerSide /2
                    indx1 = pointsPerSide / 2;
                    break;
                }
            case Side.bottom_right_side:
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at South-East
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide / 2;
                    break;
                }
            case Side.top_left_side: // North West Left
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at North-West
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide + targetCellColSizeW + pointsPerSide / 2;
                    break;
                }
            case Side.top_right_side: // North East Right
                {
                    notifyWhenCentralSidePoint = genericFloatDic["attack_range_spots_from_attentionTarget"] == 1;

                    //Is at North-East
                    indx1 = pointsPerSide + targetCellColSizeW + pointsPerSide + targetCellColSizeH + pointsPerSide / 2;
                    break;
                }
        }

        int pointIndx1 = indx1;
        if (pointIndx1 < 0)
            pointIndx1 = pointMTDsCount - 1;
        if (pointIndx1 >= pointMTDsCount)
            pointIndx1 = pointMTDsCount - 1;

        int pointIndx2 = indx1 + 1;
        if (pointIndx2 >= pointMTDsCount)
            pointIndx2 = 0;

        float s_distance1 = float.MinValue;
        float s_distance2 = float.MinValue;

        bool foundPointIndx1End = false;
        bool foundPointIndx2End = false;
        bool foundPoint = false;

        bool foundingPackID1 = false;
        bool foundingPackID2 = false;

        int indxToUse1 = -1;
        int indxToUse2 = -1;

        int targetIndex = GridExtensions.cellToIndx(targetPos, Constants.BATTLE_MAP_GRID_SPACE);

        int priorityAgainstExceedingSide = 4;
        bool didntDoAnything = true;
        int loopGuardLimit = 1000000;
        int loopGuardCount = 0;
        while (pointIndx1 != pointIndx2 && (!foundPointIndx1End || !foundPointIndx2End))
        {
            loopGuardCount++;
            if (loopGuardCount > loopGuardLimit)
                UnityEngine.Debug.Log("A");
            didntDoAnything = false;
            priorityAgainstExceedingSide = 4;
            while (s_distance1 >= s_distance2 && (priorityAgainstExceedingSide > 0 && !foundPointIndx1End && pointIndx1 != pointIndx2))
            { //Go until you found a valid point to use and the other isn't closer yet
                didntDoAnything = true;
                PointMetadata pMTD = pointMTDs[pointIndx1];
                if (TPSystem.getPointProperties(target.getID(), pMTD.normalizedIndx).state == PointProperties.STATE_EMPTY)
                {
                    if ((short)pMTD.side == (short)(((short)pMTD.side) & ((short)sidesAttentionTarget)))
                    {
                        //Get the Node that correspondes to this index. By converting the NodeIndexMapping into a int matrix
                        //Only need to do one conversion from one grid space1 point (our target) to any other grid space point. Then just by
                        //summing or substracting the index we can still get the correct converted cells.

                        GridExtensions.indxToCell(ref pointCell, pMTD.normalizedIndx + targetIndex, Constants.BATTLE_MAP_GRID_SPACE);
                        Point pointCellInPackSpace = GridExtensions.gridSpaceToGridSpace(pointCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

                        //Secondary search
                        //Check if this point is at another packID
                        bool samePackID = false;
                        if (rangePackCached.containsPoint(pointCellInPackSpace))
                        {
                            int packID = rangePackCached.getPackID(pointCellInPackSpace);
                            samePackID = (packID == rangePackIDCached);
                        }

                        float sdistance1 = 1f - requester.cell.distSq(pointCell) / (50f * 50f);

                        //If is at same packID give it an extra weight
                        if (samePackID) { sdistance1 += 100; }
                        else { priorityAgainstExceedingSide -= 1; }

                        if (sdistance1 > s_distance1)
                        { //If this distance is lower than the lowest one, take it as valid
                            if (!emptyForPuppet || !GridExtensions.areCellsObstructed(grid, pointCell.x, pointCell.y, requester.cellsCollW, requester.cellsCollH, TID.ANY))
                            {
                                indxToUse1 = pointIndx1;
                                s_distance1 = sdistance1;

                                if (samePackID)
                                {
                                    foundingPackID1 = samePackID;
                                    foundPoint = true;

                                    if (notifyWhenCentralSidePoint) { break; } //Found but we want a centered side point?

                                    if (foundPointIndx2End) //Every possible point was found
                                    {
                                        foundPointIndx1End = true;
                                    }
                                }
                            }
                        }
                        else
                        { //If this distance is higher than idLowestIndx1. Now every possible distance that 
                            if (foundingPackID1) {
                                foundPointIndx1End = true;
                            }
                            //is higher has been already checked. So stop ;)
                        }
                    }
                }

                --pointIndx1;
                if (pointIndx1 < 0)
                    pointIndx1 = pointMTDsCount - 1;
            }

            priorityAgainstExceedingSide = 4;
            while ((s_distance2 >= s_distance1 || !foundPointIndx2End || s_distance2 == float.MinValue || priorityAgainstExceedingSide > 0)
                && (!foundPointIndx2End && pointIndx1 != pointIndx2))
            {
                didntDoAnything = true;
                PointMetadata pMTD = pointMTDs[pointIndx2];
                if (TPSystem.getPointProperties(target.getID(), pMTD.normalizedIndx).state == PointProperties.STATE_EMPTY)
                {
                    if ((short)pMTD.side == (short)(((short)pMTD.side) & ((short)sidesAttentionTarget)))
                    {
                        //Get the Node that correspondes to this index. By converting the NodeIndexMapping into a int matrix
                        //Only need to do one conversion from one grid space1 point (our target) to any other grid space point. Then just by
                        //summing or substracting the index we can still get the correct converted cells.
                        GridExtensions.indxToCell(ref pointCell, pMTD.normalizedIndx + targetIndex, Constants.BATTLE_MAP_GRID_SPACE);
                        Point pointCellInPackSpace = GridExtensions.gridSpaceToGridSpace(pointCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

                        //Secondary search
                        bool samePackID = false;
                        //Check if this point is at another packID
                        if (rangePackCached.containsPoint(pointCellInPackSpace))
                        {
                            int packID = rangePackCached.getPackID(pointCellInPackSpace);
                            samePackID = (packID == rangePackIDCached);
                        }

                        float sdistance2 = 1f - requester.cell.distSq(pointCell) / (50f * 50f);

                        //If is at same packID give it an extra weight
                        if (samePackID) { sdistance2 += 100; }
                        else { priorityAgainstExceedingSide -= 1; }

                        if (sdistance2 > s_distance2)
                        { //If this distance is lower than the lowest one, take it as valid
                            if (!emptyForPuppet || !GridExtensions.areCellsObstructed(grid, pointCell.x, pointCell.y, requester.cellsCollW, requester.cellsCollH, TID.ANY))
                            {
                                indxToUse2 = pointIndx2;

                                s_distance2 = sdistance2;

                                if (samePackID)
                                {
                                    foundingPackID2 = samePackID;
                                    foundPoint = true;

                                    if (notifyWhenCentralSidePoint) { break; } //Found but we want a centered side point?
                                }
                            }
                        }
                        else
                        {
                            if (foundingPackID2) {
                                foundPointIndx2End = true;
                            }
                        }
                    }
                }

                pointIndx2++;
                if (pointIndx2 >= pointMTDsCount)
                    pointIndx2 = 0;
            }

            if ((foundPoint && notifyWhenCentralSidePoint) || !didntDoAnything)
            { //Found but we want a centered side point, so stop searching
                break;
            }
        }

        /**
         *  At this point a point in a given index wasn't found.
         *  Most likely due to unit encircling.
         *  Note: At the moment we dont do a boolean search and try to find a close point which is also empty.
         */
        if (pointIndx1 == pointIndx2)
        {
            if (s_distance1 != float.MinValue || s_distance2 != float.MinValue) {
                foundPoint = true;
            }
        }

        if (foundPoint)
        {
            if(foundingPackID1 && !foundingPackID2)
            {
                return pointMTDs[indxToUse1];
            }else if(!foundingPackID1 && foundingPackID2)
            {
                return pointMTDs[indxToUse2];
            }else
            {
                if (s_distance1 > s_distance2)
                {
                    return pointMTDs[indxToUse1];
                }
                else
                {
                    return pointMTDs[indxToUse2];
                }
            }
        }

        return null;
    }

    struct SearchProfile
    {
        public int curIndx;
        public int indxLowerDist;
        public bool reachedEnd;
        public int clossestIndx;
        public bool foundPointWidthEqPackID;
    }

    /**
     * Gets the feasability condition that will determine if a PointProperty should be
     * taken account or not.
     */
    public static bool isEmptyForPuppet(ConditionFilter emptyForPuppet)
    {
        return ((emptyForPuppet & ConditionFilter.empty_for_puppet) == ConditionFilter.empty_for_puppet);
    }
}
