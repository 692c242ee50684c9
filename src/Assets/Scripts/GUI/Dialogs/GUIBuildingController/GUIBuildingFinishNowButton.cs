using UnityEngine;

/// <summary>
/// A button of the selected barrack while it trains: for the gems its remaining training time costs, the units
/// of its queue are trained at once, as many as the army camps have room for.
/// </summary>
public class GUIBuildingFinishNowButton : GUIBuildingButton
{
    public const string FINISH_NOW = "FinishNow";

    public override void clickInButton()
    {
        Barrack barrack = (Barrack)Singleton<GUIManager>.Instance.getCurrentEntity();
        Productions.UnitProduction production = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(barrack.getID());
        UnitPrototypeHelper.UnitPrototype inProgress = production.getUnitProtoypeInProgress();
        if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, BaseModel<UnitModel>.getByTID(inProgress.tid, inProgress.unitLevel).HousingSpace))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_PRODUCTION_CANNOT_FINISH_NOW), Color.red);
            return;
        }

        int gems = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(production.remainingSec);
        if (Singleton<GUIManager>.Instance.spendGems(gems))
        {
            barrack.finishProduction(gems);
        }
    }
}
