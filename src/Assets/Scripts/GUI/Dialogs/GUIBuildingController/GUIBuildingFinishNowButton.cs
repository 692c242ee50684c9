/*
 * Spends gems to finish the selected entity's current work at once. It checks three cases in
 * order: a bar-helper job (upgrade or removal), a research lab's research, and otherwise a
 * barrack's unit production. The first two go through askToFinish, a confirmation dialog whose gem
 * price is recomputed from the remaining time each time it is read. The barrack case spends gems
 * directly, without a dialog.
 */
using UnityEngine;

public class GUIBuildingFinishNowButton : GUIBuildingButton
{
    public const string FINISH_NOW = "FinishNow";

    public override void clickInButton()
    {
        BattleMapGameEntity entity = Singleton<GUIManager>.Instance.getCurrentEntity();
        BarHelper work = entity.getController().getBarHelper();
        if (work != null)
        {
            askToFinish(TID.TID_FINISH_NOW_HEADER, entity.getController().isRemoving() ? TID.TID_FINISH_NOW_REMOVE : TID.TID_FINISH_NOW_UPGRADE,
                work.getRemainingTime, () => Singleton<BuildingManager>.Instance.finishNowEntity(entity));
            return;
        }
        ResearchLab lab = entity as ResearchLab;
        if (lab != null)
        {
            TimePlanner research = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(lab.getTimePlanningID());
            askToFinish(TID.TID_TEXT_RESEARCH_LAB_FINISH_NOW_DIALOG_HEADER, TID.TID_TEXT_RESEARCH_LAB_FINISH_NOW_DIALOG_CONTAIN,
                () => research.remainingTotalTimeSec, lab.finishResearchNow);
            return;
        }

        // Any other entity reaches this cast; hasButton shows this button only for these three
        // cases.
        Barrack barrack = (Barrack)entity;
        Productions.UnitProduction production = (Productions.UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(barrack.getID());
        UnitPrototypeHelper.UnitPrototype inProgress = production.getUnitProtoypeInProgress();
        // Refuses when free population cannot hold the housing space of the unit in progress.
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

    private void askToFinish(TID header, TID text, System.Func<double> remainingSec, GUIConfirmationDialogInfo.ButtonMethod finish)
    {
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = header;
        info.mainText = text;
        // Because remainingSec is a delegate, the price follows the clock while the dialog is
        // open.
        info.buttonAmountMethod = () => Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime((float)remainingSec());
        info.acceptMethod = () =>
        {
            // The remaining time is checked again on accept, so work that ended while the dialog
            // was open costs nothing. finish runs only after spendGems succeeds.
            if (remainingSec() > 0 && Singleton<GUIManager>.Instance.spendGems(info.buttonAmountMethod()))
            {
                finish();
            }
        };
        Singleton<GUIManager>.Instance.showConfirmationDialog(info);
    }
}
