/*
 * Tops the player's mana up to its maximum through the selected spell house. It works out how much
 * is missing and checks the per-unit ManaTrainingCost for all of it. It then charges the cost,
 * queues one resource production ending ManaTrainingTime seconds from now, and sends the TrainMana
 * command with the amount.
 */
using UnityEngine;

public class GUIBuildingTrainManaButton : GUIBuildingButton
{
    public const string TRAIN_MANA = "TrainMana";

    public override void clickInButton()
    {
        Building spellHouse = (Building)Singleton<GUIManager>.Instance.getCurrentEntity();
        BuildingModel model = spellHouse.buildingModel;
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        Productions.ResourceProduction brewing = Singleton<UnitProductionManager>.Instance.getProduction(spellHouse.getID()) as Productions.ResourceProduction;
        // Mana already brewing counts as coming. For example, max 100, current 60 and 30 brewing
        // gives 10; a result of 0 or less means there is nothing to buy.
        int missing = resources.getMaxValue(EResource.MANA) - resources.getCurrentValue(EResource.MANA) - (brewing == null ? 0 : brewing.nResourceUnits);
        if (missing <= 0)
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_SPELL_HOUSE_DIALOG_FULL_MANA_OR_RECHARGING), Color.red);
            return;
        }
        if (!Singleton<Requirements>.Instance.haveEnoughResource(model.getManaResource(), missing * model.ManaTrainingCost))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_BUY_MISSING_RESOURCE_HEADER), Color.red);
            return;
        }

        // The cost is taken locally before the production is registered and the command sent.
        resources.modifyCurrentValue(model.getManaResource(), -missing * model.ManaTrainingCost);
        Singleton<UnitProductionManager>.Instance.addResourceProduction(spellHouse.getID(), model.Level, TID.TID_BUILDING_SPELL_HOUSE, TID.TID_MANA, missing,
            SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + model.ManaTrainingTime, model.ManaTrainingTime);
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.TrainMana, spellHouse.getID().ToString(), missing.ToString());
    }
}
