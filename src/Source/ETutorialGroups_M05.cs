/// <summary>
/// Maps the BigMap tutorial group onto the village tutorial step value.
/// </summary>
public enum ETutorialGroups_M05
{
    BigMap = TutorialDirector.TUTORIAL_STEP_VILLAGE
}
