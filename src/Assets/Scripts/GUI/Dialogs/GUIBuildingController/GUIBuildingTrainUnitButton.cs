/*
 * Adds one _unitTID unit, at the player's researched level, to the selected barrack's production
 * after two checks in order. First the barrack needs room for the unit's housing space, then the
 * player needs enough of its training resource; each failure shows its own red message.
 * isUnlockedIn decides visibility from the TID, that level and the barrack level.
 */
using UnityEngine;

public class GUIBuildingTrainUnitButton : GUIBuildingButton
{
    public const string TRAIN_UNIT = "TrainUnit";

    public TID _unitTID = TID.TID_FOOTMAN;

    public override void clickInButton()
    {
        Barrack barrack = (Barrack)Singleton<GUIManager>.Instance.getCurrentEntity();
        UnitModel unit = BaseModel<UnitModel>.getByTID(_unitTID, Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_unitTID));
        // TrainingResource is upper-cased to match EResource names; an unknown name makes
        // Enum.Parse throw.
        EResource resource = (EResource)System.Enum.Parse(typeof(EResource), unit.TrainingResource.ToUpper());
        if (!barrack.canAddToProduction(unit.HousingSpace))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BARRACK_CAPACITY_FULL), Color.red);
        }
        else if (!Singleton<Requirements>.Instance.haveEnoughResource(resource, unit.TrainingCost))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_BUY_MISSING_RESOURCE_HEADER), Color.red);
        }
        else
        {
            barrack.addUnitToProduction(unit);
        }
    }

    public bool isUnlockedIn(Barrack barrack)
    {
        return Singleton<Requirements>.Instance.canBuildUnit(_unitTID, Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_unitTID), barrack.buildingModel.Level);
    }
}
