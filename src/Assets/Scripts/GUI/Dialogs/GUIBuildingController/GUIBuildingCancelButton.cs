/// <summary>
/// A button of the selected entity while it is built, upgraded or cleared: once the player says so, the work stops
/// and its cost is given back; a building still being built leaves the map.
/// </summary>
public class GUIBuildingCancelButton : GUIBuildingButton
{
    public const string CANCEL = "Cancel";

    public override void clickInButton()
    {
        BattleMapGameEntity entity = Singleton<GUIManager>.Instance.getCurrentEntity();
        bool removing = entity.getController().isRemoving();
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = removing ? TID.TID_STOP_REMOVING_HEADER : TID.TID_STOP_UPGRADING_HEADER;
        info.mainText = removing ? TID.TID_STOP_REMOVING : TID.TID_STOP_UPGRADING;
        info.acceptMethod = () => Singleton<BuildingManager>.Instance.cancelEntity(entity);
        Singleton<GUIManager>.Instance.showConfirmationDialog(info);
    }
}
