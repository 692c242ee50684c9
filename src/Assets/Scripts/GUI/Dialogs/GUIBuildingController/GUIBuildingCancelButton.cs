/// <summary>
/// Asks for confirmation before cancelling the selected entity's work. The texts say stop removing
/// or stop upgrading, depending on isRemoving. Accepting calls BuildingManager.cancelEntity on the
/// entity captured at click time.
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
