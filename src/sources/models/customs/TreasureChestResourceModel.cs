public class TreasureChestResourceModel : BaseModel<TreasureChestResourceModel>
{
	// data from the Excel columns (must match excel column name)
	public string	Name;
    public string	ExportName;
    public string   ExportNameBase;
    public string   ExportNameBaseNpc;
    public string	Resource;
    public int		ResourceProbability;
    public int		SmallLootAmount;
    public int		MediumLootAmount;
    public int		BigLootAmount;
    public int		BigAdjustedLootAmount;
}
