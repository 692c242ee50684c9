/// <summary>
/// Detect-units state kept as one shared instance. Its attack step tells the defense army's units
/// to attack the target, and it casts the building to DefenseArmy, so it suits only such buildings.
/// </summary>
public class DetectUnitsDefenesArmyState : DetectUnitsDefenseBuildingState
{
	private static DetectUnitsDefenesArmyState instance = new DetectUnitsDefenesArmyState();

	private DetectUnitsDefenesArmyState()
	{
	}

	public static new State Instance
	{
		get
		{
			return instance;
		}
	}

	protected override void attack(DefenseBuilding defense, BattleMapGameEntity target)
	{
		((DefenseArmy)defense).notifyUnitsToAttackTarget(target);
	}
}
