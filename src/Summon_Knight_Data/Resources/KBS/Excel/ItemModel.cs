/*
 * Holds one item row and resolves its display data. Names and descriptions come through TextModel,
 * each quality string maps to a colour, and the unit or building an item summons is looked up by
 * name and level in UnitModel or BuildingModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemModel : BaseModel<ItemModel> 
{
    public const string NORMAL = "Normal";
    public const string RARE = "Rare";
    public const string EPIC = "Epic";
    public const string LEGENDARY = "Legendary";

    public string Name;
    public TID TID;
    public string ItemName;
    public string ItemDescription;
    public string Behavior;
    public string CardTypeImage;
    public string InCardImage;
    public string ItemCategory;
    public int CategoryCost;
    public string Type;
    public bool Valid;
    public bool HasInfo;
    public string SummonUnit;
    public int UnitLevel;
    public int UnitCount;
    public string SummonTower;
    public int TowerLevel;
    public int TowerDurationH;
    public string ActivateBuff;
    public int BuffValuePercentage;
    public int BuffDurationH;
    public int PlayerLevelRequired;
    public bool ContainsItem;

    public ItemModel() {}

    public string getName() {
        return TextModel.findByNameAndReplaceLbs(ItemName);
    }

    public string getDescription() {
        string desc = string.Empty;

        // Unit-summoning items share one description template. Its <count>, <current> and <level>
        // placeholders are filled with UnitCount, the localized name of the summoned unit at
        // UnitLevel, and UnitLevel.
        if(ItemDescription == TID.TID_ITEM_UNITS_DESC.ToString()) {
            var countPair = new KeyValuePair<string, string>("<count>", UnitCount.ToString());
            var unit = UnitModel.FindByName(SummonUnit, UnitLevel).getNameTID();
            string unitItem = TextModel.findByNameAndReplaceLbs(unit);
            var currentPair = new KeyValuePair<string, string>("<current>", unitItem);
            var levelPair = new KeyValuePair<string, string>("<level>", UnitLevel.ToString());
            desc = TextModel.findByNameAndReplaceLbs(ItemDescription, countPair, currentPair, levelPair);
        }
        else {
            desc = TextModel.findByNameAndReplaceLbs(ItemDescription);
        }

        return desc;
    }

    /// <summary>
    /// Quality strings other than the four constants fall back to white, the same as Normal.
    /// </summary>
    public static Color colorByQuality(string quality)
    {
        switch(quality)
        {
            case NORMAL:
                return Color.white;
            case RARE:
                return new Color(0.0f, 0.67f, 1.0f);
            case EPIC:
                return new Color(0.85f, 0.36f, 1.0f);
            case LEGENDARY:
                return new Color(0.92f, 0.61f, 0.25f);
        }

        return Color.white;
    }

    /// <summary>
    /// Scans every item whose Behavior is "CreateBuilding" and reports whether the building it
    /// summons has the given TID. Each item's building is resolved through BuildingModel.FindByName
    /// on every call.
    /// </summary>
    public static bool isBuildingFromItem(TID tid)
    {
        foreach(ItemModel model in ItemModel.FindAllByProperty("Behavior", "CreateBuilding")) {
            if(BuildingModel.FindByName(model.SummonTower).TID == tid)
                return true;
        }
            
        return false;
    }

    /// <summary>
    /// A summoned unit takes precedence when both SummonUnit and SummonTower are set; when both are
    /// empty the result is null.
    /// </summary>
    public ICommonModel getModelItemSpawn()
    {
        ICommonModel model = null;

        if(!string.IsNullOrEmpty(SummonUnit)) {
            model = UnitModel.FindByName(SummonUnit, UnitLevel);
        } else if(!string.IsNullOrEmpty(SummonTower)) {
            model = BuildingModel.FindByName(SummonTower, TowerLevel);
        }

        return model;
    }

    public bool isChestOrBox()
    {
        return TID == TID.TID_ITEM_CHEST_UNITS || TID == TID.TID_ITEM_CHEST_BUILDINGS;
    }

}
