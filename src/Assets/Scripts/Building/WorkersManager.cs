/// <summary>
/// Reports whether the main player's current builder count is above zero.
/// </summary>
public class WorkersManager
{
    public bool hasFreeBuilder()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.BUILDER) > 0;
    }
}
