/*
 * An empty model type that inherits BaseModel of itself and adds no fields.
 */
using UnityEngine;

public class LoModel : BaseModel<LoModel> {

    public LoModel() {}
}
