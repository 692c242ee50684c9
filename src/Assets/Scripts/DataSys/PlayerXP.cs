/// <summary>
/// Adds XP to the player. When the total reaches the current level's MaxExp, the excess carries
/// over and the level rises by exactly one per call. For example, 80 + 50 with MaxExp 100 gives the
/// next level and 30 XP. The main player's quest system is then told the new level.
/// </summary>
public class PlayerXP {
	private Player player;

	public PlayerXP(Player p) {
		player = p;	
	}

	public void incXP (int xp) {
		var playerInfo = player.getPlayerInfo ();
		var levelP = playerInfo.getPlayerLevel ();
		var xpP = playerInfo.getPlayerXP ();
		var totalXP = xpP + xp;
		var xpNeed = PowerLevelExperienceModel.FindByName (levelP.ToString(), 1).MaxExp;

		if (totalXP >= xpNeed) {
			playerInfo.setPlayerXP (totalXP - xpNeed);
			playerInfo.setPlayerLevel (levelP + 1);

			Singleton<DataPersistent>.Instance.getMainPlayer ().getQuestSys ().doAction (QuestContidion.ActionsE.reach_level, string.Empty, playerInfo.getPlayerLevel ());
		} else {
			playerInfo.setPlayerXP (totalXP);
		}
	}
}
