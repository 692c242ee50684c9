/// <summary>
/// Extends the remove bar parent so that a bar set up as selected also hides itself when the
/// entity's upgrade finishes.
/// </summary>
public class BHUDUpgradeBarParent : BHUDRemoveBarParent
{
	public new void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		// Read before base.setupWith replaces the entity, so the finish listener can still be
		// removed from it.
		BattleMapGameEntity previous = getBattleMapEntity();
		base.setupWith(battleMapEntity, selected);
		if (selected)
		{
			battleMapEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
		}
		else if (previous != null)
		{
			previous.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
		}
	}

	private void finishUpgrade(bool ok)
	{
		setupWith(null, false);
	}
}
