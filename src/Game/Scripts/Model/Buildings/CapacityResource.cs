/// <summary>
/// Storage with a bounded amount. canAdd tests whether an amount fits under the maximum, add does
/// not test it, and take clamps at zero; for example, taking 7 from 5 leaves 0.
/// </summary>
public class CapacityResource : Storage
{
    public CapacityResource(int maxCapacity)
        : base(maxCapacity) { }

    public void clear()
    {
        setCapacity(0);
    }

    public bool canAdd(int amount)
    {
        return getCapacity() + amount <= getMaxCapacity();
    }

    public void add(int amount)
    {
        setCapacity(getCapacity() + amount);
    }

    public void take(int amount)
    {
        int capacity = getCapacity() - amount;
        setCapacity(capacity < 0 ? 0 : capacity);
    }
}
