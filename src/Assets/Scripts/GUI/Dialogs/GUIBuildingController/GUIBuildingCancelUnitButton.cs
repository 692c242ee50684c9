/// <summary>
/// Removes the _unitTID model, at the player's researched level, from the selected barrack's
/// production and refreshes the bar. isQueuedIn shows the button only when the barrack has a
/// UnitProduction that counts more than zero units with that TID and level.
/// </summary>
public class GUIBuildingCancelUnitButton : GUIBuildingButton
{
    public const string CANCEL_UNIT = "CancelUnit";

    public TID _unitTID = TID.TID_FOOTMAN;

    public override void clickInButton()
    {
        Barrack barrack = (Barrack)Singleton<GUIManager>.Instance.getCurrentEntity();
        barrack.removeUnitToProduction(getUnitModel());
        Singleton<GUIManager>.Instance.resetButtons();
    }

    public bool isQueuedIn(Barrack barrack)
    {
        Productions.UnitProduction production = Singleton<UnitProductionManager>.Instance.getProduction(barrack.getID()) as Productions.UnitProduction;
        UnitModel unit = getUnitModel();
        return production != null && production.getUnitInfoController().getCount(unit.TID, unit.Level) > 0;
    }

    private UnitModel getUnitModel()
    {
        return BaseModel<UnitModel>.getByTID(_unitTID, Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_unitTID));
    }
}
