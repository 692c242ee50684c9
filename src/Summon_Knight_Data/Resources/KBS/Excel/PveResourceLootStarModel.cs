/*
 * An empty model type that inherits BaseModel of itself with no fields.
 */
using UnityEngine;

public class PveResourceLootStarModel : BaseModel<PveResourceLootStarModel> 
{

    public PveResourceLootStarModel() {}

}
