/*
 * Builds de-duplicated lists of combat triples (owner width, owner attack range, target width),
 * one list for unit-versus-unit and one for unit-versus-building. Each create method replaces its
 * list with a fresh one, walks every pairing of the given models, and appends a triple only if an
 * equal one is not already present. The result is one entry per distinct combination. Insertion
 * order follows the model loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Stores the Data of all the possible combinations of combats a given unit can have against:
 *	1) Buildings
 *	2) Other Units
 *	
 * NOTE: By noting how AttackRanges are related to each other as well as the Unit/Building width
 * a combat can guarantees that different units with the same width and attackRanges would perform
 * in the same way 
 */
public class CombatCombination
{
    /// <summary>
    /// Two entries count as the same combat when all three ints match, as checked field by field in
    /// equals; models sharing width and range therefore collapse into one entry.
    /// </summary>
    public struct CombatData
    {
        public int ownerSize;
        public int ownerRange;
        public int targetSize;

        public CombatData(int ownerSize, int ownerRange, int targetSize)
        {
            this.ownerSize = ownerSize;
            this.ownerRange = ownerRange;
            this.targetSize = targetSize;
        }

        public bool equals(CombatData other)
        {
            return ownerSize == other.ownerSize && ownerRange == other.ownerRange && targetSize == other.targetSize;
        }

        public string toString()
        {
            return "OwnerSize " + ownerSize + " OnwerRange " + ownerRange + " TargetSize " + targetSize;
        }
    }

    public IList<CombatData> unitVsUnitCombatData = new List<CombatData>();
    /// <summary>
    /// Stays null until createUnitsVsBuildingCombinationsCombatData runs, so
    /// getUnitVsBuildingCombatData returns null before that call.
    /// </summary>
    public IList<CombatData> unitVsBuildingCombatData;


    /// <summary>
    /// When true, each newly added triple is logged through Debug.Log; duplicates are never logged.
    /// </summary>
    private static bool SHOW_DEBUGGING_MESSAGES = false;

    /**
     * Creates all the posible Combinations of combats of pairs of units
     * Does no neccesarily creates all the possible pairs
     */
    public void createUnitsVsUnitsCombinationsCombatData(IList<UnitModel> unitModels)
    {
        unitVsUnitCombatData = new List<CombatData>();
        int modelsCount = unitModels.Count;

        // Pairs include a model with itself and both orders. For example, models A and B give A-A,
        // A-B, B-A and B-B before de-duplication, with the owner's range taken only from the outer
        // model.
        for (int curModelIndx = 0; curModelIndx < modelsCount; curModelIndx++)
        {
            UnitModel curModel = unitModels[curModelIndx];
            for (int modelIndx = 0; modelIndx < modelsCount; modelIndx++)
            {
                UnitModel otherModel = unitModels[modelIndx];
                CombatData convatData = createCombatData(curModel.Width, curModel.AttackRange, otherModel.Width);

                if (addCombatDataIfNotAdded(convatData, unitVsUnitCombatData))
                {
                    if (SHOW_DEBUGGING_MESSAGES)
                        Debug.Log("Added UnitvsUnit: " + convatData.toString());
                }
            }
        }
    }

    public void createUnitsVsBuildingCombinationsCombatData(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
    {
        unitVsBuildingCombatData = new List<CombatData>();
        int unitModelsCount = unitModels.Count;
        int buildModelsCount = buildingModels.Count;

        for (int unitModelIndx = 0; unitModelIndx < unitModelsCount; unitModelIndx++)
        {
            UnitModel curUnitM = unitModels[unitModelIndx];
            for (int buildModelIndx = 0; buildModelIndx < buildModelsCount; buildModelIndx++)
            {
                BuildingModel buildM = buildingModels[buildModelIndx];
                // Only the building's BuildingW is used as target size, so buildings differing
                // only in other dimensions produce the same entry.
                CombatData convatData = createCombatData(curUnitM.Width, curUnitM.AttackRange, buildM.BuildingW);

                if (addCombatDataIfNotAdded(convatData, unitVsBuildingCombatData))
                {
                    if (SHOW_DEBUGGING_MESSAGES)
                        Debug.Log("Added UnitVsBuilding: " + convatData.toString());
                }
            }
        }
    }

    public IList<CombatData> getUnitVsBuildingCombatData()
    {
        return unitVsBuildingCombatData;
    }

    public IList<CombatData> getUnitVsUnitCombatData()
    {
        return unitVsUnitCombatData;
    }

    private CombatData createCombatData(int width, int attackRange, int targetWidth)
    {
        return new CombatData(width, attackRange, targetWidth);
    }

    /**
     *	Returns true if this combat was added
     */
    private bool addCombatDataIfNotAdded(CombatData combatD, IList<CombatData> combatDts)
    {
        // The duplicate check is a linear scan of the list, so building from n pairings costs up
        // to about n squared comparisons.
        if (!contains(combatDts, combatD))
        {
            combatDts.Add(combatD);
            return true;
        }
        return false;
    }
    private bool contains(IList<CombatData> convatCombinations, CombatData convatData)
    {
        int combinationsCount = convatCombinations.Count;
        for (int convatCombIndx = 0; convatCombIndx < combinationsCount; convatCombIndx++)
        {
            if (convatCombinations[convatCombIndx].equals(convatData))
                return true;
        }
        return false;
    }
}
