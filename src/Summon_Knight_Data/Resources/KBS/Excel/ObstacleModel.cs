/*
 * Describes one obstacle as a data row: its TID, art export names, footprint size, whether units
 * can pass, clearing time, cost and resource, loot, effects and a respawn weight.
 */
using UnityEngine;

public class ObstacleModel : BaseModel<ObstacleModel> 
{    
    public string Name;
    public TID TID;
    public string SWF;
    public string ExportName;
    public string ExportNameBase;
    public string ExportNameBaseNpc;
    public int ClearTimeSeconds;
    public int Width;
    public int Height;
    public string Resource;
    public bool Passable;
    public string ClearResource;
    public int ClearCost;
    public string LootResource;
    public int LootCount;
    public string ClearEffect;
    public string PickUpEffect;
    public int RespawnWeight;

    public ObstacleModel() {}

}
