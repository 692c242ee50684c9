/*
 * Pops a floating mana-bottle image above a spell house when the production manager reports a unit
 * made by this building, throttled by _showingSignal. The unit subscription is made once right
 * away and then added or dropped as the spell house raises its register and unregister events.
 * Each popup sets _showingSignal and starts a GlobalTimePlanner timer that clears it, so events
 * arriving before the timer fires show nothing.
 */
using UnityEngine;
public class BHUDManaProductionProduce : BHUD
{
	private bool _initialized;
	private int _idBuilding;
	private bool _showingSignal;
	/// <summary>
	/// Id of the timer that clears _showingSignal; OnDestroy cancels it.
	/// </summary>
	private int _invokeIdProducotion;
	public override void init()
	{
		if (this._initialized)
		{
			return;
		}
		base.init();
		this._idBuilding = this._bmEntity.getID();
		this.setPositionInMiddleTop();
	}
	protected override void registerAllListeners()
	{
		if (this._bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			SpellHouse spellHouse = (SpellHouse)this._bmEntity;
			spellHouse.OnRegisterListenersHandler += new SpellHouse.ListenersDependencies(this.onRegisterListenersHandler);
			spellHouse.OnUnRegisterListenersHandler += new SpellHouse.ListenersDependencies(this.onRemoveListenersHandler);
			this.onRegisterListenersHandler();
		}
	}
	private void onRegisterListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			// Removing before adding keeps a single subscription across repeated register events.
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= new UnitProductionManager.ProduceAUnit(this.onProduceMana);
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit += new UnitProductionManager.ProduceAUnit(this.onProduceMana);
		}
	}
	private void onRemoveListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= new UnitProductionManager.ProduceAUnit(this.onProduceMana);
		}
	}
	private void onProduceMana(int buildingID, TID tid, int level, int unitID)
	{
		// Events for other buildings, or arriving while a popup's timer is pending, are ignored.
		bool mustShow = buildingID == this._idBuilding && !this._showingSignal;
		if (mustShow)
		{
			FloatingElementInfo floatingElementInfo = new FloatingElementInfo();
			floatingElementInfo.type = FloatingElementType.IMAGE;
			Sprite guiSprite = SpriteCache.Instance.getGUISprite("gui_mana_bottle_icon");
			floatingElementInfo.sprite = guiSprite;
			floatingElementInfo.lifeTime = 1f;
			floatingElementInfo.posX = base.transform.position.x;
			// The popup sits 0.65 units above this HUD and lives 1 second.
			floatingElementInfo.posY = base.transform.position.y + 0.65f;
			Singleton<BattleMap>.Instance.addFloatingElement(floatingElementInfo);
			this._showingSignal = true;
			// The id is kept so OnDestroy can cancel a clear still pending.
			this._invokeIdProducotion = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10000000149011612, new InvokeTimeFinish(new Battle(this.disableShowingSignal)), 1f).id;
		}
	}
	private void disableShowingSignal()
	{
		this._showingSignal = false;
	}
	private void OnDestroy()
	{
		this.onRemoveListenersHandler();
		SpellHouse spellHouse = this._bmEntity as SpellHouse;
		if (spellHouse != null)
		{
			spellHouse.OnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRegisterListenersHandler);
			spellHouse.OnUnRegisterListenersHandler -= new SpellHouse.ListenersDependencies(this.onRemoveListenersHandler);
		}
		if (SingletonEntity<GlobalTimePlanner>.Instance != null)
		{
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeIdProducotion);
		}
	}
}
