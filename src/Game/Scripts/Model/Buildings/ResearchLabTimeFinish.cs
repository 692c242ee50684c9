/// <summary>
/// Planner completion callback that finishes the given lab's research when it is called.
/// </summary>
public class ResearchLabTimeFinish : TimePlanner.ITimePlannerComplete
{
    private ResearchLab _researchLab;

    public ResearchLabTimeFinish(ResearchLab researchLab)
    {
        _researchLab = researchLab;
    }

    public void onTimeComplete()
    {
        _researchLab.finishResearch();
    }
}
