/*
 * Sets up every battle mode. It resets unit production, clears big-map moves that don't involve
 * the main player, and mutes move notifications. It then builds a BattleInfo with PVE star rules
 * and hooks the virtual endBattle to the end of the battle. onGameClose restores notifications and
 * requests all moves.
 */
using System.Collections.Generic;

public abstract class BattleMode
{
	protected AttackManager attackM;
	protected BattleController battleCtrl;
	
	public BattleMode (AttackManager attackM, int preBattleSec, int battleSec)
	{
		this.attackM = attackM;

		//clear the unit trainers
		Singleton<UnitProductionManager>.Instance.reset ();

		//clear move
		Singleton<BigMap>.Instance.getMoveController().clearMovesButInvolvesMainPlayer();
		GarnoVik.Game.Client.turnBigMapMovesNotificationsOn (false);

		if(Singleton<GameInfo>.Instance.playingTutorial) {
			// The tutorial gets unlimited battle time.
			battleSec = int.MaxValue;
		}

		BattleInfo battleInfo = new BattleInfo (3, preBattleSec, battleSec);
		IStarsBehaviour starsBehaviour = new PVEStarsBehaviour (battleInfo);
		battleCtrl = new BattleController(battleInfo, starsBehaviour);

		battleCtrl.OnPostEndBattle			+= endBattle;
	}

	public virtual void onGameClose ()
	{
		battleCtrl.OnPostEndBattle			-= endBattle;

		GarnoVik.Game.Client.turnBigMapMovesNotificationsOn (true);
		GarnoVik.Game.Client.emitCmd(GarnoVik.Game.CMD.AllMoves);
	}
	
	public virtual void update(float dt)
	{}
	
	public BattleController getBattleCntrl()
	{
		return battleCtrl;
	}

	protected void prepareForBattle ()
	{
		attackM.getBattleMap().initTPS();
		PrepareForBattle preBattle = new PrepareForBattle (attackM.getBattleMap());
		battleCtrl.setAttackItems (preBattle.getAttackItems());
	}

	protected virtual void endBattle ()
	{}

	protected void loadUnitInBattleCount ()
	{
		int unitCount = 0;
		IList<AttackItem> items = attackM.getAttackItems ().getItems ();
		// Sums the starting counts of unit items only; spells and other items add nothing.
		for(int i=0; i < items.Count; i++) {
			if(items[i] is UnitItem) {
				UnitItem unitItem = (UnitItem) items[i];
				unitCount += unitItem.getStartUnitsCount ();
			}
		}
		attackM.getBattleController ().setUnitsInBattleCount (0, unitCount);
	}
}
