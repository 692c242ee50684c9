/// <summary>
/// Gives a unit name and level, a transformation duration and a maximum unit count.
/// </summary>
public interface IUnitTransform
{
	string getUnitName();
	int getUnitLevel();
	float getTransfDuration();
	int getMaxUnits();
}
