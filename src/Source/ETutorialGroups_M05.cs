/// <summary>
/// The groups of HUD objects the tutorial hides (TutorialDirector.hideGUIElements), by the step that hides them.
/// </summary>
public enum ETutorialGroups_M05
{
    BigMap = TutorialDirector.TUTORIAL_STEP_VILLAGE
}
