/*
 * Shows a "can upgrade" sprite over a building when an upgrade is currently possible. Registration
 * waits for the battle map scene to load, and a building already at its last level destroys the
 * signal. Changes in resources and builders, upgrade start and finish, town level changes and
 * can-build events each call checkIfShow, which re-tests every condition and shows or hides the
 * sprite. While the building is being dragged, a repeating 0.1 s timer keeps the sprite drawn
 * above the building's own sprite.
 */
using UnityEngine;

public class BHUDSignalCanUpgrade : BHUD
{
	private bool _enoughLevel;
	private bool _freeBuilder;
	private bool _enoughCost;
	/// <summary>
	/// True while the moving timer loop is running, so a second loop is not started.
	/// </summary>
	private bool _moving;

	public override void init()
	{
		base.init();

		if(_bmEntity == null) {Debug.LogError("CAN UPGRADE Signal _bmEntity is null!  ON INIT");}		

		setPositionInMiddleTop();

        var sp = GetComponent<SpriteRenderer>();
		sp.sortingOrder = 1;
		sp.color = Color.white;	// Can Upgrade signal shouldn't be red
	}

	public override void setPositionInMiddleTop() 
	{
		// The anchor is the collision pivot moved right by the collision width; for example, pivot
		// (10,4) with a width of 3 gives cell (13,4), which is then converted to world space.
		Point p = _bmEntity.calculateAndGetCollisionPivot() + new Point(_bmEntity.cellsCollW, 0);
		transform.position = (Vector3) p.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
	}

	protected override void registerAllListeners() 
	{
		// Clearing everything first keeps repeated registration from doubling any subscription.
		unRegisterAllListeners();
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;

        // When no scene is loading, the map is already up and setup runs now; otherwise it waits
        // for the load event.
        if(!Singleton<SceneManager>.Instance.isLoadingScene())
            battleMapLoaded();
	}

	private void battleMapLoaded()
	{
		if(_bmEntity == null)
		{
			// Searches from the parent upward for a Building when none was assigned.
			_bmEntity = transform.parent.GetComponentInParent<Building>();
			Debug.LogError("CAN UPGRADE Signal _bmEntity is null!  ON battleMapLoaded");
		}

		// Only a building below its last level gets listeners; at the last level the signal object
		// is destroyed.
		if (_bmEntity.getCommonModel().getLastLevel().getLevel() != _bmEntity.getCommonModel().getLevel())
		{
			var resMan = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			if(resMan == null) {Debug.LogError("CAN UPGRADE Signal resMan is null!  ON battleMapLoaded");}
			var typeResNecessary = _bmEntity.getCommonModel().getResourceCost();
			// Listens to the resource type the upgrade costs, plus builder availability.
			resMan.addListener(typeResNecessary, changeInResource);
			resMan.addListener(EResource.BUILDER, changeInBuilders);

			_bmEntity.getListenersInterface().addStartUpgradeListener(handleStartUpgrade);
			_bmEntity.getListenersInterface().addFinishUpgradeListener(handleFinishUpgrade);
			_bmEntity.getListenersInterface().addCanBuildListener(canBuildHandler);
			// Removing before adding keeps exactly one subscription across repeated loads.
			Singleton<BuildingManager>.Instance.OnTownLevelChange -= handleTownLevelChange;
			Singleton<BuildingManager>.Instance.OnTownLevelChange += handleTownLevelChange;
			
			checkIfShow();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public override void unRegisterAllListeners()
	{
		// Each singleton is checked because some may already be destroyed during teardown.
		if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
        }

		if(_bmEntity != null) 
		{
			var typeResNecessary = _bmEntity.getCommonModel().getResourceCost();

			if (Singleton<DataPersistent>.Instance != null)
			{
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(typeResNecessary, changeInResource);
				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.BUILDER, changeInBuilders);
			}

			_bmEntity.getListenersInterface().removeStartUpgradeListener(handleStartUpgrade);
			_bmEntity.getListenersInterface().removeFinishUpgradeListener(handleFinishUpgrade);
			_bmEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
		}

		if (Singleton<BuildingManager>.Instance != null)
		{
			Singleton<BuildingManager>.Instance.OnTownLevelChange -= handleTownLevelChange;
		}
	}

	/// <summary>
	/// Always returns true; it only starts the moving loop when one is not already running.
	/// </summary>
	private bool canBuildHandler(bool canBuild)
	{
		if(!_moving)
			moving();
		return true;
	}

	public void moving()
	{
		_moving = true;


		// Expects the building's hierarchy to have a child "Sprite" two levels up, and draws the
		// signal 20 sorting steps above it.
		var ownerZIndex = transform.parent.parent.Find("Sprite").GetComponent<SpriteRenderer>().sortingOrder;

		GetComponent<SpriteRenderer>().sortingOrder = ownerZIndex + 20;

		if (Singleton<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING)
		{
			// Schedules itself again after 0.1 while the touch state is moving a building, and
			// stops once the state changes.
			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1,
						new InvokeTimeFinish(moving), 0.1f);
		}
		else
		{
			_moving = false;
		}
	}

	public override void show() 
	{
		// Walls never show the signal.
		if (_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
		{
			base.show();
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			sr.enabled = true;
		}
	}

	public override void hide() 
	{
		base.hide();
	}

	public override bool isVisible()
	{
		// Counts as visible only when the base HUD is visible and the sprite renderer is enabled.
		return base.isVisible() && GetComponent<SpriteRenderer>().enabled;
	}

	private void handleTownLevelChange(int level) 
	{
		checkIfShow();
	}

	private void handleStartUpgrade()
	{
		checkIfShow();
	}

	private void handleFinishUpgrade(bool ok)
	{
		// Reaching the last level drops every listener and hides the signal for good.
		if(_bmEntity.getCommonModel().getLevel() == _bmEntity.getCommonModel().getLastLevel().getLevel())
		{
			unRegisterAllListeners();
			hide();
		}
		else
			checkIfShow();
	}

	public void changeInResource(int currentValue, int maxValue)
	{
		checkIfShow();
	}

	public void changeInBuilders(int currentValue, int maxValue){
		checkIfShow();
	}

	public void checkIfShow()
	{
		if (_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
		{
			// All four checks must pass and are evaluated left to right, so a failing one skips
			// the rest.
			if (haveCondition() && haveResources() && haveBuilder() && haveLevel())
			{
				if (!isVisible()) show();
				else { }
			}
			else
			{
				hide();
			}
		}
		else
		{
			hide();
		}
	}

	private bool haveCondition()
	{
		Building b = _bmEntity as Building;
		// Buildings that came from an item never show the signal.
		if (b != null && b.isFromItem())
		{
			return false;
		}

		bool precreating = _bmEntity.getController().isPreCreating();
		bool upgrading = _bmEntity.getController().isUpgrading();
		bool creating = _bmEntity.getController().isCreating();

		// An upgrade is offered only when the building is not pre-creating, upgrading or being
		// created.
		bool canIUpgrade = !precreating && !upgrading && !creating;
		return canIUpgrade;
	}

	private bool haveResources()
	{
		var resourcesValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_bmEntity.getCommonModel().getResourceCost());
		var haveResources = false;
			// Any exception while reading the upgrade cost is logged and treated as not enough
			// resources.
			try
			{
				haveResources = _bmEntity.getCommonModel().getUpgradeCost() <= resourcesValue;
			}
			catch (System.Exception e)
			{
			Debug.LogError("marco, fix this if upgrade is building reached max level " + e.ToString());
			}
		return haveResources;
	}

	private bool haveBuilder()
	{
		var builder = Singleton<Requirements>.Instance.thereAreFreeBuilder();
		return builder;
	}

	private bool haveLevel()
	{
		// The building's next level is checked against the town hall level it requires.
		var enoughLevel = Singleton<Requirements>.Instance.haveEnoughBuildingLevel(_bmEntity.getCommonModel().getNextLevel(), TID.TID_BUILDING_TOWN_HALL);
		return enoughLevel;
	}

	protected override void OnDestroy()
	{
		if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
        }

		base.OnDestroy();
		// Runs after the base teardown and detaches from resources, upgrade events and town level
		// changes.
		unRegisterAllListeners();
	}
}
