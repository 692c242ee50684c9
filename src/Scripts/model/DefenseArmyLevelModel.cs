/*
 * Holds per-unit-type counts for one defense army level.
 */
using System;

public class DefenseArmyLevelModel : BaseModel<DefenseArmyLevelModel> {
	public string Name;
	public int Guardian;
	public int Bomber;
	public int BanditGuardian;
	public int BanditBomber;
	public int BanditBoss;
	public int Footman;
	public int BanditGuardianTut;
	
	public DefenseArmyLevelModel() {	
	}

	public int getMaxUnits(string name)	{
		// Spaces are stripped and the rest must exactly match a public field name, so "Bandit
		// Guardian" reads BanditGuardian. An unmatched name makes GetField return null, and
		// GetValue then throws.
		return (int)this.GetType().GetField(name.Replace(" ", string.Empty)).GetValue(this);
	}
}
