/// <summary>
/// A model that turns into, or spawns, units: which unit, its level, for how long and how many.
/// </summary>
public interface IUnitTransform
{
	string getUnitName();
	int getUnitLevel();
	float getTransfDuration();
	int getMaxUnits();
}
