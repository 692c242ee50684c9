using UnityEngine;

public class RenderOrderModel : BaseModel<RenderOrderModel>
{   // data from the Excel columns (must match excel column name)
    public string Name;
    public string GameObjectName;
    public string LayerName;
    public int OrderInLayer;
}
