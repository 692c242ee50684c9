/// <summary>
/// Attack mode that takes its pre-battle and battle durations from the PRE_BATTLE_TIME_SECONDS and
/// BATTLE_TIME_SECONDS globals.
/// </summary>
public class BattleScoutMode : BattleMode
{
	public BattleScoutMode (AttackManager atkM)
		: base(atkM, BaseModel<GlobalsModel>.FindByName("PRE_BATTLE_TIME_SECONDS").NumberValue, BaseModel<GlobalsModel>.FindByName("BATTLE_TIME_SECONDS").NumberValue)
	{
	}
}
