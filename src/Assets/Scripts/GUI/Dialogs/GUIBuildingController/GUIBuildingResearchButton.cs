/*
 * Starts research of _researchTID in the selected lab. The lab's researchable model gives the
 * resource and amount to check. A shortfall shows a red message and stops; otherwise research
 * starts and the bar refreshes. isOfferedBy shows the button only when the lab returns a model.
 */
using UnityEngine;

public class GUIBuildingResearchButton : GUIBuildingButton
{
    public const string RESEARCH = "Research";

    public TID _researchTID = TID.TID_FOOTMAN;

    public override void clickInButton()
    {
        ResearchLab lab = (ResearchLab)Singleton<GUIManager>.Instance.getCurrentEntity();
        ICommonModel current = lab.getResearchable(_researchTID);
        if (!Singleton<Requirements>.Instance.haveEnoughResource(current.getResourceCost(), current.getUpgradeCost()))
        {
            Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_BUY_MISSING_RESOURCE_HEADER), Color.red);
            return;
        }
        lab.startResearch(current);
        Singleton<GUIManager>.Instance.resetButtons();
    }

    public bool isOfferedBy(ResearchLab lab)
    {
        return lab.getResearchable(_researchTID) != null;
    }
}
