/// <summary>
/// The village's builders: the BUILDER resource counts the free ones.
/// </summary>
public class WorkersManager
{
    public bool hasFreeBuilder()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.BUILDER) > 0;
    }
}
