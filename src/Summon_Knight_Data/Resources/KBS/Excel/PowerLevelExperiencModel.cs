/*
 * An empty model type that inherits BaseModel of itself and adds nothing.
 */
using UnityEngine;

public class PowerLevelExperiencModel : BaseModel<PowerLevelExperiencModel>
{
    public PowerLevelExperiencModel() {}

}
