/// <summary>
/// A click hands the selected entity to BuildingManager.checkRemoveEntity, passing false.
/// </summary>
public class GUIBuildingRemoveButton : GUIBuildingButton
{
    public const string REMOVE = "Remove";

    public override void clickInButton()
    {
        Singleton<BuildingManager>.Instance.checkRemoveEntity(Singleton<GUIManager>.Instance.getCurrentEntity(), false);
    }
}
