using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;

public class BattleController
{
	protected BattleInfo battleInfo;
	protected IStarsBehaviour starsBehavior;
	protected AttackItems attackItems;
	private float timer;
	private int nBuildings;
	public float _curHPDestroyed;//this value is being used in DamageHPDeathBuilding... better to create a security method to retrieve the value
	public float _totalHP;//Same as above
	public float _totalUnits;
	public float _currentUnits;
	private int _manaStolen;
	private bool battleMapInfoCached;
	private bool isPve;

	private bool battleEnded;
	private bool battleStarted;

	private BattleEffectController battleEffects;
	private BattleStadistics battleStadistics;
	
	private int frameCount;

	public BattleController(BattleInfo battleInfo, IStarsBehaviour starsBehavior)
	{
		this.battleInfo = battleInfo;
		this.starsBehavior = starsBehavior;
		battleEffects = new BattleEffectController();
		battleStadistics = new BattleStadistics();

		BattleMapGameEntity.BuildingSpawnEvent += new BuildingDelegate(onBuildingSpawnHandler);
		BattleMapGameEntity.BuildingTakeHitPointsEvent += new BuildingDelegate(onBuildingTakeHitPointsHandler);
		BattleMapGameEntity.BuildingDestroyedEvent += new BuildingDelegate(onBuildingDestroyed);
		BattleMapGameEntity.UnitPostSpawnEvent += new UnitDelegate(onUnitSpawnHandler);
		BattleMapGameEntity.UnitDiedEvent += new UnitDelegate(onUnitDiedHandler);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
		
		if(!Singleton<SceneManager>.Instance.isScout()) {
			Singleton<BattleMap>.Instance.addEffectAndPlay("PreBattle", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
		}
	}

	public static bool BATTLE_STARTED = false;
		
	public event StarsChanged OnTotalStarsChanged;
	public event StarsChanged OnCurStarsChanged;

	public event HeroXPChanged OnCurHeroXPChanged;
	public event HeroXPChanged OnTotalHeroXPChanged;

	public event CurStarsEqualTotal OnCurStarsEqualTotalStars;
	public event CurPercentageDestroyedChanged OnCurPercentageDestroyedChanged;
	public event TimeChanged OnTimeChanged;
	public event TreasureCollected OnCurTreasureCollected;
	public event NumTreasuresChanged OnCurNumTreasuresChanged;
	public event NumTreasuresChanged OnTotalNumTreasuresChanged;
	public event VictoryChanged OnVictoryChanged;
	public event AllBuildingsDestroyed OnAllBuildingsDestroyed;
	public event CurResourceChanged OnCurResourceChanged;
	public event TotalResourceChanged OnTotResourceChanged;

	public event AllUnitSpawedDied OnAllUnitSpawedDied;

	public event Battle OnEndBattle;
	public event Battle OnPostEndBattle;
	public event Battle OnStartBattle;

	protected void onCurPercentageDestroyedChanged(float newPercentage)
	{
		if (OnCurPercentageDestroyedChanged != null)
			OnCurPercentageDestroyedChanged(newPercentage);
	}
	
	protected void onCurTreasureCollected(TID tid, int level)
	{
		if (OnCurTreasureCollected != null)
			OnCurTreasureCollected(tid, level);
	}
	
	protected void onCurNumTreasuresChanged(ChestModel chestModel, int nTreasures)
	{
		if (OnCurNumTreasuresChanged != null)
			OnCurNumTreasuresChanged(chestModel, nTreasures);
	}
	
	protected void onTotalNumTreasuresChanged(ChestModel chestModel, int nTreasures)
	{
		if (OnTotalNumTreasuresChanged != null)
			OnTotalNumTreasuresChanged(chestModel, nTreasures);
	}

	protected void onEndBattle()
	{
		if (OnEndBattle != null)
			OnEndBattle();

		//we allways launch PostEndbattle
		if (OnPostEndBattle != null)
			OnPostEndBattle();
	}

	/*
	 * We can not simulate and event, so this method hars the same as event occurs, and it is needed for when we 
	 * create an scout we need where we can not apply the event, and the scout needs it
	 */
	private void triggerAllVisualEvents()
	{
		if (OnTimeChanged != null)
			OnTimeChanged(battleInfo.getCurSec());
		
		if (OnTotalStarsChanged != null)
			OnTotalStarsChanged(battleInfo.getTotalStars(), 0);
		
		if (OnCurStarsChanged != null)
			OnCurStarsChanged(battleInfo.getCurStars(), 0);

		if (OnCurHeroXPChanged != null)
			OnCurHeroXPChanged(battleInfo.getCurHeroXP());
		
		if (OnTotalHeroXPChanged != null)
			OnTotalHeroXPChanged(battleInfo.getTotalHeroXP());

		for(int resIndex = 0; resIndex < 7; resIndex++)
		{
			EResource res = (EResource)resIndex;
			if (OnCurResourceChanged != null)
				OnCurResourceChanged(res, battleInfo.getCurResourceReward(res));
			
			if (OnTotResourceChanged != null)
				OnTotResourceChanged(res, battleInfo.getTotalResourceReward(res));
		}

		//we trigger all current ChestModel, which is 0 if this is a scout
		IDictionary<ChestModel, int> chests = battleInfo.getCurTreasures();
		foreach (ChestModel chestModel in chests.Keys)
		{
			int curChestNum = chests[chestModel];
			onCurNumTreasuresChanged(chestModel, curChestNum);
		}
		
		//and all total ChestModels
		IDictionary<ChestModel, int> chestsTotal = battleInfo.getTotalTreasures();
		foreach (ChestModel chestModel in chestsTotal.Keys)
		{
			int curChestNumTotal = chestsTotal[chestModel];
			onTotalNumTreasuresChanged(chestModel, curChestNumTotal);
		}

		if (OnVictoryChanged != null)
			OnVictoryChanged(battleInfo.isVictory());

	}

	public void update(float dt)
	{
		if (!battleEnded)
		{
			timer -= dt;
			if (timer <= 0.0f)
			{
				timer += 1.0f;
				int curSec = battleInfo.getCurSec();
				--curSec;
				battleInfo.setCurSec(curSec);
				
				if (curSec <= 0)
				{
					if (battleStarted)
						endTheBattle();
					else
					{
						startTheBattle();
						curSec = battleInfo.getCurSec();
					}
				}
				
				//Notify the observers. Is there any of them alive?
				if (OnTimeChanged != null)
					OnTimeChanged(curSec);
			}

			++frameCount;
		}
	}
	
	protected void onBuildingSpawnHandler(Building building)
	{
		//the walls and camps (which have 0 building HPs) does not take account to curHP & curPercentageTaked
		TID tid = building.buildingModel.TID;
		if (takeAccountPercentageDestroyedAndHP(tid))
		{
			_totalHP += building.buildingModel.Hitpoints;
			++nBuildings;
		}
		
		//if we add some new star to this map, i send a OnTotalStarsChanged event with everything set up to start
		//the star animation
		int numStarsAdded = starsBehavior.incTotalStars(building);
		if (numStarsAdded > 0)
		{
			int totalStars = battleInfo.getTotalStars();
			if (OnTotalStarsChanged != null)
				OnTotalStarsChanged(totalStars, numStarsAdded);
		}

		string chestStolenKey = building.buildingModel.ChestStolen;
		if (!String.IsNullOrEmpty(chestStolenKey))
		{
			int chestStolenLvl = building.buildingModel.ChestStolenLvl;
			ChestModel chestModel = ChestModel.FindByName(chestStolenKey, chestStolenLvl);
			battleInfo.addTotalChest(chestModel);
			onTotalNumTreasuresChanged(chestModel, battleInfo.getTotalTreasures()[chestModel]);
		}
		
		
		//in a resource case, makes that creates a new collector
		if (PathFinderExtensions.isAnyResource(building.getCommonModel().getTID()))
		{
			BuildingResource buildingResource = (BuildingResource)building;
			buildingResource.addToCollector(0, true);//we start one collector
		}
	}

	//this reward could be applied here, because all resourcesHUDs no music can be play if the sound is played
	//a lot of times at the same time
	protected void onBuildingTakeHitPointsHandler(Building building)
	{
		//these situations has to be contemplate in server too...
		if (building is BuildingResource)
		{
			BuildingResource buildingResource = (BuildingResource)building;
			int buildingResourceStolenLastHit = buildingResource.getStolenLastHit();
			EResource resource = buildingResource.getResource();
			if( buildingResourceStolenLastHit > 0){
				Singleton<BattleMap>.Instance.addEffectAndPlay(buildingResource.resourceModel.StealEffect, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
			}
			battleInfo.addCurResourceReward(resource, buildingResourceStolenLastHit);
			if (OnCurResourceChanged != null)
			{
				OnCurResourceChanged(resource, battleInfo.getCurResourceReward(resource));
			}

		}
	}

	/*
	 * I put different ways to get stars because same event could be applied to adquire stars when Destroyed and for TH
	 */
	protected void onBuildingDestroyed(Building building)
	{
		//the walls and camps (which have 0 building HPs) does not take account to curHP & curPercentageTaked
		TID tid = building.buildingModel.TID;
		if (takeAccountPercentageDestroyedAndHP(tid))
		{
			_curHPDestroyed += building.buildingModel.Hitpoints;
			battleInfo.setCurPercentageDestroyed(_curHPDestroyed / _totalHP);
			onCurPercentageDestroyedChanged(_curHPDestroyed / _totalHP);
		}

		int curStarsBefore = battleInfo.getCurStars();
		bool battleIsWon = starsBehavior.incCurStars(_curHPDestroyed / _totalHP);
		if (battleIsWon)
		{
			battleInfo.setVictory(true);
			//send the victory
			if (OnVictoryChanged != null)
				OnVictoryChanged(true);
			
			int curStars = battleInfo.getCurStars();
			int totalStars = battleInfo.getTotalStars();
			
			if (OnCurStarsChanged != null)
				OnCurStarsChanged(curStars, curStars - curStarsBefore);
				
			if (curStars == totalStars && OnCurStarsEqualTotalStars != null)
				OnCurStarsEqualTotalStars();
		}
		
		if (building.buildingModel.MaxManaStolen > 0)
		{
			attackItems.addMana(building.buildingModel.MaxManaStolen);
			_manaStolen += building.buildingModel.MaxManaStolen;
			
			ResourceModel resourceModel = ResourceModel.getByTID(TID.TID_MANA, 1);
			Singleton<BattleMap>.Instance.addEffectAndPlay(resourceModel.StealEffect, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
		}

		if (PathFinderExtensions.isAnyResource(building.getCommonModel().getTID()))
		{
			BuildingResource buildingResource = building as BuildingResource;
			if (buildingResource.getLootyCanBeStolen() != buildingResource.getTotalAcumulativeLooty())
			{
				int leftLooty =	Mathf.CeilToInt( (float)(buildingResource.getLootyCanBeStolen() - buildingResource.getTotalAcumulativeLooty()) );
				battleInfo.addCurResourceReward(buildingResource.getResource(), leftLooty);//we transfer all left looty
				if (OnCurResourceChanged != null)
				{
					OnCurResourceChanged(buildingResource.getResource(), battleInfo.getCurResourceReward(buildingResource.getResource()));
				}
			}
		}


		//if the building is walls or camps é it willn't finish the battle
		if (takeAccountPercentageDestroyedAndHP(tid))
			if (--nBuildings <= 0)
			{
				if (OnAllBuildingsDestroyed != null)
					OnAllBuildingsDestroyed();
				endTheBattle();
			}
		//chekea que no hayan básicas
		if(nBuildings == Singleton<BattleMap>.Instance.getBuildingIgnoredAmount()){
			Singleton<BattleMap>.Instance.makeAllBuildingsDetectable();
		}

		//if we collect a chest in this map, i send an event
		string chestStolenKey = building.buildingModel.ChestStolen;
		if (!String.IsNullOrEmpty(chestStolenKey))
		{
			int chestStolenLvl = building.buildingModel.ChestStolenLvl;
			ChestModel chestModel = ChestModel.FindByName(chestStolenKey, chestStolenLvl);
			battleInfo.collectChest(chestModel);
			onCurNumTreasuresChanged(chestModel, battleInfo.getCurTreasures()[chestModel]);
		}
	}
	
	protected virtual void onUnitSpawnHandler(Unit unit)
	{
	}
	
	protected virtual void onSpellSpawnHandler(Spell spell)
	{
	}

	public void startTheBattle()
	{
		BATTLE_STARTED = true;
		battleStarted = true;

		Singleton<MessageDispatcher>.Instance.sb.Length=0;
		SingletonEntity<GlobalTimePlanner>.Instance.resetBattleTime();
		Singleton<BattleMap>.Instance.getPathManager().reset();			//this resets all the buildings and units that we had to pathfind
		Singleton<CCActionManager>.Instance.reset();
		
		//default values to the different kind of buildings\units.. after several loops are set correctly to make the
		//battle deterministic
		IList<Building> buildings = Singleton<BattleMap>.Instance.getDefenderTeam().getBuildings();
		if (buildings != null)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				DefenseBuilding defBuild = buildings[i] as DefenseBuilding;
				if (defBuild != null)
				{
					defBuild.resetRegulators();
				}
			}
		}
		IList<Unit> units = Singleton<BattleMap>.Instance.getDefenderTeam().getUnits();
		if (units != null)
		{
			for (int i = 0; i < units.Count; i++)
			{
				Unit unit = units[i];
				if (unit != null)
				{
					unit.resetRegulators();
				}
			}
		}
		units = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();
		if (units != null)
		{
			for (int i = 0; i < units.Count; i++)
			{
				Unit unit = units[i];
				if (unit != null)
				{
					unit.resetRegulators();
				}
			}
		}

		Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().resetAnimatorsTime();//to set up all the battle cached animations
		//to refresh the deterministic random
		Utils.initDeterministicRandom((int)SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec());
		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("PreBattle", 2.0f);
		Singleton<BattleMap>.Instance.addEffectAndPlay("Battle", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
		
		battleInfo.setCurSec(battleInfo.getTotalSec());
		timer = 1.0f;
		
		if (OnStartBattle != null)
				OnStartBattle();// scout not uses this event
	}
	
	public void endTheBattle()
	{
		if (battleEnded)
			return;
		battleEnded = true;		
		
		Singleton<BattleMap>.Instance.clearSpells();//At the end of the battle the active spells has to be destroyed

		//if finish the battle, I add Extra Loot Reward of the Stars, this does not apply to the scouts
		int curStars = battleInfo.getCurStars();
		int level = battleInfo.getLevel();
		int extraLootGold = PVEResourceLootPerStarModel.getResourceLootTotal(level, curStars);
		battleInfo.addCurExtraLootPerStarReward(EResource.GOLD, extraLootGold);
		battleInfo.addCurExtraLootPerStarReward(EResource.FOOD, extraLootGold);

		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("PreBattle", 1);
		Singleton<BattleMap>.Instance.getEffectManager().removeEffectByName("Battle", 1);
		
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
			AdminID.getNextValidID(),
			1.0f, 
			new InvokeTimeFinish(endTheBattleDelayed),
			0.5f);

		onEndBattle();
	}
	
	private void endTheBattleDelayed()
	{
	}

	protected void onUnitDiedHandler(Unit unit)
	{
		if (unit.getTeamAction() == TeamAction.attack && !unit.unitModel.isUnitFromSpell())
		{
			++_currentUnits;
			if (_currentUnits >= _totalUnits)
			{
				if (OnAllUnitSpawedDied != null)
					OnAllUnitSpawedDied();
				
				if (Singleton<SceneManager>.Instance.isAttack())
					endTheBattle();
			}
		}
	}
	
	protected void onBattleMapLoaded()
	{
		if (battleMapInfoCached)
				return;
				
		//In building case, this buildings has to be atack first, and so on, so we do not need to sent an orden when this
		//buildings set available
		IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
		for (int i = 0; i < buildings.Count; ++i)
		{
			//to be shure the building is a resource
			if (PathFinderExtensions.isAnyResource(buildings[i].buildingModel.TID))
			{
				BuildingResource buildingResource = (BuildingResource)buildings[i];
				battleInfo.addTotalResourceReward(buildingResource.getResource(), buildingResource.getPosibleLooty());
			}
		}

		//I trigger all events here, because it is just possible when map is loaded
		triggerAllVisualEvents();
		
		battleMapInfoCached = true;
	}
	
	public void clear()
	{
		BattleMapGameEntity.BuildingSpawnEvent -= new BuildingDelegate(onBuildingSpawnHandler);
		BattleMapGameEntity.BuildingTakeHitPointsEvent -= new BuildingDelegate(onBuildingTakeHitPointsHandler);
		BattleMapGameEntity.BuildingDestroyedEvent -= new BuildingDelegate(onBuildingDestroyed);
		BattleMapGameEntity.UnitPostSpawnEvent -= new UnitDelegate(onUnitSpawnHandler);
		BattleMapGameEntity.UnitDiedEvent -= new UnitDelegate(onUnitDiedHandler);
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
		
		if (attackItems != null)
		{
			attackItems.clear();
		}
		battleEffects.clear();
		battleStadistics.clear();

		BATTLE_STARTED = false;
	}

	public BattleInfo getBattleInfo()
	{
		return battleInfo;
	}
	
	private bool takeAccountPercentageDestroyedAndHP(TID tid)
	{
		return ( (tid != TID.TID_BUILDING_WALL) && (tid != TID.TID_BUILDING_ARMY_CAMP) );
	}
	
	public int getManaStolenOnBattle()
	{
		return _manaStolen;
	}
	
	public bool isBattleEnded()
	{
		return battleEnded;
	}
	
	public bool isBattleStarted()
	{
		return battleStarted;
	}

	public AttackItems getAttackItems()
	{
		return attackItems;
	}
	
	public void setAttackItems(AttackItems atckItems)
	{
		attackItems = atckItems;
	}

	public BattleStadistics getBattleStadistics()
	{
		return battleStadistics;
	}

	public void setUnitsInBattleCount(int curUnits, int totalUnits)
	{
		_currentUnits = 0.0f;
		_totalUnits = totalUnits;
	}
	
	public int getFrameCount()
	{
		return frameCount;
	}

}

public class BattleEffectController
{
	public BattleEffectController()
	{
		
		BattleMapGameEntity.BuildingDestroyedEvent += new BuildingDelegate(onBuildingDestroyed);
	}
	
	public virtual void clear()
	{	
		
		BattleMapGameEntity.BuildingDestroyedEvent -= new BuildingDelegate(onBuildingDestroyed);
	}
	
	
	private void onBuildingDestroyed(Building building)
	{
		Vector2 fe_separation = new Vector2(0.3f, 0.6f);

		if (building.buildingModel.TID == TID.TID_BUILDING_MANA_STORAGE)
		{
			FloatingElementInfo fe_mana_text = new FloatingElementInfo();
			fe_mana_text.text = "+" + building.buildingModel.MaxManaStolen;
			fe_mana_text.posX = building.getCenter().x - fe_separation.x;
			fe_mana_text.posY = building.getCenter().y + fe_separation.y;
			fe_mana_text.lifeTime = 2.0f; //this values could be in a model
			fe_mana_text.fontSize = 50;
			fe_mana_text.color = new Color(0.4f, 0.6f, 1.0f);
			fe_mana_text.scale = 0.007f;
			
			FloatingElementInfo fe_mana_image = new FloatingElementInfo();
			fe_mana_image.type = FloatingElementType.IMAGE;
			Sprite spr = SpriteCache.Instance.getGUISprite("gui_mana_bottle_icon");
			fe_mana_image.sprite = spr;
			fe_mana_image.posX = building.getCenter().x + fe_separation.x;
			fe_mana_image.posY = building.getCenter().y + fe_separation.y + 0.01f;
			fe_mana_image.lifeTime = 2.0f; //this values could be in a model
			fe_mana_image.scale = 0.75f;		
			
			
			Singleton<BattleMap>.Instance.addFloatingElement(fe_mana_image);
			Singleton<BattleMap>.Instance.addFloatingElement(fe_mana_text);		
		}
	}
}
