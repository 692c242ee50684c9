/// <summary>
/// Empty marker interface; DefenseArmyCollection stores its entries by this type.
/// </summary>
public interface IUnitHolder
{
}
