using UnityEngine;
using System.Collections.Generic;

/**
 * Finds the positions (tactical points) where the entities of a BattleMap attack each other.
 * Before a battle it generates, for every combination of attacker width, attack range and target width,
 * the normalized points around a target (Generator, kept in the PointDb), the state of the points around every
 * target, and the hierarchical range packs of the buildings. During the battle a Query of an entity type
 * answers with the best free point around a target (Evaluator).
 */
public class TacticalPositionSystem
{
    private BattleMap battleMap;
    private PointDb pointDb;
    private QueryLibrary queryLibrary;
    private Generator generator;
    private Evaluator evaluator;
    private HrchyAttackRangeHelper hrchAttackRangeHelper;
    private List<int> attackRanges;

    public TacticalPositionSystem(BattleMap battleMap)
    {
        this.battleMap = battleMap;
        pointDb = new PointDb();
        queryLibrary = new QueryLibrary();
        generator = new Generator(pointDb, queryLibrary);
        generator.init();
        evaluator = new Evaluator(this, pointDb);
        hrchAttackRangeHelper = new HrchyAttackRangeHelper(battleMap);
        attackRanges = new List<int>();
    }

    public void initQueryLibrary()
    {
        queryLibrary.init();
    }

    /**
     * Generates the points of every combat the units can have against each other and against the buildings,
     * sets the range of the queries of each unit type and creates the point states of the entities already in the map
     */
    public void generateTacPoints(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
    {
        CombatCombination combatCombination = new CombatCombination();
        combatCombination.createUnitsVsUnitsCombinationsCombatData(unitModels);
        combatCombination.createUnitsVsBuildingCombinationsCombatData(unitModels, buildingModels);

        generatePointMTDs(combatCombination.getUnitVsUnitCombatData());
        generatePointMTDs(combatCombination.getUnitVsBuildingCombatData());

        for (int i = 0; i < unitModels.Count; i++)
        {
            UnitModel unitModel = unitModels[i];
            getQuery(getQueryID(QueryNames.constructQueryOfEntity(unitModel.Name, QueryNames.RANGE_SPOTS_OF_TARGET)))
                .genericFloatDic["attack_range_spots_from_attentionTarget"] = unitModel.AttackRange;
            getQuery(getQueryID(QueryNames.constructQueryOfEntity(unitModel.Name, QueryNames.RANGE_SIDE_SPOTS_OF_TARGET)))
                .genericFloatDic["attack_range_spots_from_attentionTarget"] = unitModel.AttackRange;

            if (!attackRanges.Contains(unitModel.AttackRange))
                attackRanges.Add(unitModel.AttackRange);
        }

        generateEntitiesPointStates(battleMap.getDefenderTeam());
        generateEntitiesPointStates(battleMap.getAttackerTeam());
    }

    private void generatePointMTDs(IList<CombatCombination.CombatData> combatData)
    {
        Grid grid = battleMap.map.navGrid;
        //Any cell works as long as every point around it is inside the grid
        Point centerCell = new Point(grid.nCols / 2, grid.nRows / 2);

        for (int i = 0; i < combatData.Count; i++)
        {
            CombatCombination.CombatData data = combatData[i];
            //A unit that doesn't attack (range 0) needs no points
            if (data.ownerRange < 1 || pointDb.containsNormalizedPointMTDs(data.ownerSize, data.ownerRange, data.targetSize))
                continue;

            List<PointMetadata> pointMTDs = generator.generateNormalizedPointMTDs(grid, centerCell, data.targetSize, data.targetSize,
                data.ownerRange, data.ownerSize, data.ownerSize);
            pointDb.saveNormalizedPointMTDs(data.ownerSize, data.ownerRange, data.targetSize, pointMTDs);
        }
    }

    private void generateEntitiesPointStates(Team team)
    {
        IList<Building> buildings = team.getBuildings();
        for (int i = 0; i < buildings.Count; i++)
        {
            pointDb.generatePointProperties(buildings[i].getID(), buildings[i].cellsCollW);
        }

        IList<Unit> units = team.getUnits();
        for (int i = 0; i < units.Count; i++)
        {
            generateUnitPointStates(units[i]);
        }
    }

    /**
     * Creates the states of the points around the unit, so it can be a target
     */
    public void generateUnitPointStates(Unit unit)
    {
        pointDb.generatePointProperties(unit.getID(), unit.cellsCollW);
    }

    public HrchyAttackRangeHelper getHrchAttackRangeHelper()
    {
        return hrchAttackRangeHelper;
    }

    /**
     * The attack ranges of the unit types the points were generated for
     */
    public IList<int> getAttackRanges()
    {
        return attackRanges;
    }

    public PointProperties getPointProperties(int targetID, int normalizedIndx)
    {
        return pointDb.getPointProperties(targetID)[normalizedIndx];
    }

    public int getQueryID(string queryName)
    {
        return queryLibrary.getQueryID(queryName);
    }

    public Query getQuery(int queryID)
    {
        return queryLibrary.getQuery(queryID);
    }

    /**
     * The best point from where the owner attacks the target, following the query; null when there is none
     */
    public PointMetadata query(int queryID, BattleMapGameEntity owner, BattleMapGameEntity target)
    {
        Query query = queryLibrary.getQuery(queryID);
        query.entityRequester = owner;
        query.entityTarget = target;

        List<PointMetadata> pointMTDs = generator.generatePointMTD(query);
        if (pointMTDs == null)
            return null;

        return evaluator.evaluatePMTD(battleMap.map.navGrid, pointMTDs, query);
    }

    public void clear()
    {
        pointDb.clear();
        hrchAttackRangeHelper.clear();
        attackRanges.Clear();
    }
}
