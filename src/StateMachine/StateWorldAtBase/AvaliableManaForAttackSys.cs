/// <summary>
/// Tracks the spell house and the mana figures kept for an attack, and turns finished mana units
/// into resource. The constructor subscribes to unit production; each mana unit produced by the
/// building whose ID matches spellHouseID adds one to the main player's MANA resource. Before
/// setSpellHouseIDAndLvl runs, spellHouseID holds its default 0 and hasSpellHouse returns false.
/// </summary>
public class AvaliableManaForAttackSys {
	private bool hasSpellH;

	private int manaUnitsInQueueBeforeBattle;

	private int manaBeforeBattle;

	private int spellHouseID;

	private int spellHouseLvl;

	public AvaliableManaForAttackSys() {
		Singleton<UnitProductionManager>.Instance.OnProduceAUnit += onProduceAUnitHandler;
	}

	public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID) {
		// Other buildings' output and non-mana units fall through, leaving the resource unchanged.
		if (this.spellHouseID == buildingID && tid == TID.TID_MANA) {
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, 1);
		}
	}

	public void setManaUnitsInQueueBeforeBattle(int mana) {
		this.manaUnitsInQueueBeforeBattle = mana;
	}

	public int getManaUnitsInQueueBeforeBattle() {
		return this.manaUnitsInQueueBeforeBattle;
	}

	public bool hasSpellHouse() {
		return this.hasSpellH;
	}

	public void setSpellHouseIDAndLvl(int spellHouseID, int spellHouseLvl) {
		this.spellHouseID = spellHouseID;
		this.spellHouseLvl = spellHouseLvl;
		this.hasSpellH = true;
	}

	public int getSpellHouseID() {
		return this.spellHouseID;
	}

	public int getSpellHouseLvl() {
		return this.spellHouseLvl;
	}

	public int getManaBeforeBattle() {
		return this.manaBeforeBattle;
	}

	public void setManaBeforeBattle(int mana) {
		this.manaBeforeBattle = mana;
	}
}
