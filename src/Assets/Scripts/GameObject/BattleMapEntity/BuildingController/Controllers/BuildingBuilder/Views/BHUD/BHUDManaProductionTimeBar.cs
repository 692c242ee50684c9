/*
 * Shows a spell house's mana production countdown: a bar scaled by the elapsed share of the
 * current unit, plus the remaining time as text. init finds the text and the bar child, shows or
 * hides by isProductionOn, and disables the component so Update does not run. Production manager
 * events filtered by building id set both visibility and enabled: start and resume turn them on,
 * pause and finish turn them off. The start event also captures the ResourceProduction that Update
 * reads each frame. Subscriptions follow the spell house's register and unregister events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BHUDManaProductionTimeBar : BHUD
{
	private TMPro.TextMeshProUGUI _text;
	private Image _bar;
	private int _idBuilding;
	private bool _initialized;
	private Productions.ResourceProduction _manaProduction;
	public override void init()
	{
		// The flag is set right after base.init, so later calls return here.
		if (this._initialized)
		{
			return;
		}
		base.init();
		this._initialized = true;
		this._text = base.GetComponentInChildren<TMPro.TextMeshProUGUI>();
		this._text.color = Color.white;
		// Replaced by the time string once Update runs.
		this._text.text = TextModel.findByNameAndReplaceLbs(this._bmEntity.getCommonModel().getNameTID(), new System.Collections.Generic.KeyValuePair<string, string>[0]);
		// Find returns null without a child of this name, and GetComponent on it would then throw.
		this._bar = base.transform.Find("ProductionBarSprite").GetComponent<Image>();
		this._idBuilding = this._bmEntity.getID();
		if (this._bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
		{
			bool productionOn = Singleton<UnitProductionManager>.Instance.isProductionOn(this._idBuilding);
			if (productionOn)
			{
				this.show();
			}
			else
			{
				this.hide();
			}
		}
		// Disabled until a start or resume event, so Update does no work before then.
		base.enabled = false;
	}
	protected override void registerAllListeners()
	{
		this.setPositionInMiddleTop();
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
		// Unlike removal, assumes the production manager instance exists.
		Singleton<UnitProductionManager>.Instance.OnProductionStart += new UnitProductionManager.ProductionUpdated(this.onOnProductionStart);
		Singleton<UnitProductionManager>.Instance.OnProductionFinish += new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
		Singleton<UnitProductionManager>.Instance.OnProductionPaused += new UnitProductionManager.ProductionUpdated(this.onProductionPaused);
	}
	private void onRemoveListenersHandler()
	{
		if (Singleton<UnitProductionManager>.Instance != null)
		{
			Singleton<UnitProductionManager>.Instance.OnProductionStart -= new UnitProductionManager.ProductionUpdated(this.onOnProductionStart);
			Singleton<UnitProductionManager>.Instance.OnProductionFinish -= new UnitProductionManager.ProductionUpdated(this.onProductionFinishHandler);
			Singleton<UnitProductionManager>.Instance.OnProductionPaused -= new UnitProductionManager.ProductionUpdated(this.onProductionPaused);
		}
	}
	private void onOnProductionStart(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._idBuilding;
		if (isThisBuilding)
		{
			// The cast throws if this building's production is not a ResourceProduction.
			this._manaProduction = (Productions.ResourceProduction)production;
			base.enabled = true;
			this.show();
		}
	}
	private void onProductionPaused(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._idBuilding;
		if (isThisBuilding)
		{
			bool paused = production.isPaused();
			if (paused)
			{
				base.enabled = false;
				this.hide();
			}
			else
			{
				base.enabled = true;
				this.show();
			}
		}
	}
	private void onProductionFinishHandler(int buildingID, Productions.Production production)
	{
		bool isThisBuilding = buildingID == this._idBuilding;
		if (isThisBuilding)
		{
			base.enabled = false;
			this.hide();
		}
	}
	private void Update()
	{
		// Nothing is drawn before the first start event or after the production completes.
		bool running = this._manaProduction != null && !this._manaProduction.isCompleted();
		if (running)
		{
			float remainingSecPerUnit = this._manaProduction.remainingSecPerUnit;
			int secPerUnit = this._manaProduction.secPerUnit;
			this.onRemainingSecChanged(remainingSecPerUnit, secPerUnit);
		}
	}
	public override void setPositionInMiddleTop()
	{
		base.setPositionInMiddleTop();
	}
	private void onRemainingSecChanged(float remainingSec, float totalSec)
	{
		// For 3.5 s left of 10 s per unit the bar scales to 0.65 across.
		float progress = 1f - remainingSec / totalSec;
		this._bar.transform.localScale = new Vector3(progress, 1f, 1f);
		// One second is added before formatting, so 3.5 s left is formatted as 4.5.
		string timeString = TimeUtils.getTimeString((double)(remainingSec + 1f), false, 2);
		this._text.text = timeString;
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
	}
	private void OnApplicationPause(bool paused)
	{
		// On resume the bar and text refresh at once; calling Update directly works even while the
		// component is disabled, still guarded by the production check.
		if (!paused)
		{
			this.Update();
		}
	}
}
