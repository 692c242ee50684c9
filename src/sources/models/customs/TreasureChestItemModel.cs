/// <summary>
/// Holds treasure chest item rows: for each ChestSize, int probabilities per item rarity (normal,
/// rare, epic, legendary) and a hero level range, plus a matching set of CloseCall columns.
/// </summary>
public class TreasureChestItemModel : BaseModel<TreasureChestItemModel>
{
	// data from the Excel columns (must match excel column name)
	public string   Name;
    public string	ChestSize;
    public int		NormalItemProb;
    public int		RareItemProb;
    public int		EpicItemProb;
    public int		LegendaryItemProb;
    public int		MinHeroLevelReq;
    public int		MaxHeroLevelReq;
    public int		CloseCallNormalItemProb;
    public int		CloseCallRareItemProb;
    public int		CloseCallEpicItemProb;
    public int		CloseCallLegendaryItemProb;
    public int		CloseCallMinHeroLevelReq;
    public int		CloseCallMaxHeroLevelReq;
}
