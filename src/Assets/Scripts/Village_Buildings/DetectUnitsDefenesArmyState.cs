/// <summary>
/// The defense army looks for attackers in its range; when it finds one it sends its squad against it.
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
