/// <summary>
/// A button of the selected obstacle: it pays the clear cost and starts its removal.
/// </summary>
public class GUIBuildingRemoveButton : GUIBuildingButton
{
    public const string REMOVE = "Remove";

    public override void clickInButton()
    {
        Singleton<BuildingManager>.Instance.checkRemoveEntity(Singleton<GUIManager>.Instance.getCurrentEntity(), false);
    }
}
