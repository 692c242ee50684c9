/*
 * Tutorial step that guides the player to build one tower of _towerTID. startBuildTower waits for
 * the village, reveals GUI pieces, limits the shop to that building and starts a talk. When the
 * talk ends, Update runs each frame and points the arrow at the next control to press. The step
 * ends once more towers are placed (not pre-creating) than were counted at the start.
 * finishAllTutorial lifts the shop limit.
 */
using UnityEngine;

public class TutorialVillageBuildTower : TutorialVillageStep
{
	private const string SHOP_BUTTON = "ShopButton";
	private const string DEFENSE_BUTTON = "DefenseCategory";
	private const string PLACE_BUTTON = "ConstructionButtons/AcceptButton";

	public TID _towerTID = TID.TID_BUILDING_ARCHER_TOWER;

	[Header( "Arrow Shop button" )]
	public Vector3 _arrowShopButtonPosOffset = Vector3.zero;
	public Vector3 _arrowShopButtonMovOffset = Vector3.zero;

	[Header( "Arrow Defense button" )]
	public Vector3 _arrowDefenseButtonPosOffset = Vector3.zero;
	public Vector3 _arrowDefenseButtonMovOffset = Vector3.zero;

	[Header( "Arrow Tower button" )]
	public Vector3 _arrowTowerButtonPosOffset = Vector3.zero;
	public Vector3 _arrowTowerButtonMovOffset = Vector3.zero;

	private bool _building;
	/// <summary>
	/// Towers already placed when the step began. The step needs one more than this, so existing
	/// towers do not count.
	/// </summary>
	private int _towersBuilt;
	/// <summary>
	/// Last target given to pointArrowTo, so the arrow is only reconfigured when the target
	/// changes. It is reset after the talk so the first Update sets the arrow up.
	/// </summary>
	private string _arrowObjetive;

	public void startBuildTower()
	{
		if (waitForVillage(startBuildTower))
		{
			return;
		}

		enabled = true;
		showGUIObject("BuilderCounter");
		showGUIObject("ExpCounter");
		showGUIObject("Texts");
		showGUIObject(SHOP_BUTTON);

		GUIShop shop = Singleton<GUIManager>.Instance.getGUIShop();
		// Every building is made unbuildable and then only the tower is re-enabled, so the shop
		// offers nothing else during the step.
		shop.canBuildAll(false);
		shop.modifyBuildingCanBuild(true, _towerTID);

		_towersBuilt = getTowersPlaced();
		startTalk(TutorialEventModel.VILLAGE_OLD_GUY_4_BUILD_TOWER);
	}

	protected override void onTalkFinished()
	{
		_building = true;
		_arrowObjetive = null;
	}

	void Update()
	{
		if (!_building)
		{
			return;
		}

		// Checked before the arrow logic, so the step ends on the same frame the placement
		// completes.
		if (getTowersPlaced() > _towersBuilt)
		{
			_building = false;
			pointArrowTo(null, Vector3.zero, Vector3.zero);
			_tutDir.onFinishBuildTower();
			return;
		}

		// Order matters. A visible tower entry wins, then the open shop (defense category), then
		// the placement accept button, and otherwise the shop button. This way the arrow follows
		// the player's progress.
		GUIShopBuildingElement towerButton = getTowerButton();
		if (towerButton != null)
		{
			pointArrowTo(towerButton.name, _arrowTowerButtonPosOffset, _arrowTowerButtonMovOffset);
		}
		else if (Singleton<GUIManager>.Instance.getGUIShop().isVisible())
		{
			pointArrowTo(DEFENSE_BUTTON, _arrowDefenseButtonPosOffset, _arrowDefenseButtonMovOffset);
		}
		else if (GameObject.Find(PLACE_BUTTON) != null)
		{
			pointArrowTo(PLACE_BUTTON, _arrowShopButtonPosOffset, _arrowShopButtonMovOffset);
		}
		else
		{
			pointArrowTo(SHOP_BUTTON, _arrowShopButtonPosOffset, _arrowShopButtonMovOffset);
		}
	}

	private void pointArrowTo(string objetiveName, Vector3 offset, Vector3 movement)
	{
		// Repeated calls with the same target are ignored, so the arrow is not restarted every
		// frame.
		if (objetiveName == _arrowObjetive)
		{
			return;
		}
		_arrowObjetive = objetiveName;

		// A null target stops following and hides the arrow at once.
		if (objetiveName == null)
		{
			_tutDir.setArrowFollow(false, null, Vector3.zero);
			_tutDir.showArrow(false, 0, true);
			return;
		}

		_tutDir.setArrowScreenMovement((Vector2)movement);
		_tutDir.setArrowFollow(true, objetiveName, offset);
		_tutDir.showArrow(true);
	}

	private GUIShopBuildingElement getTowerButton()
	{
		GUIShopBuildingElement[] elements = GameObject.FindObjectsOfType<GUIShopBuildingElement>();
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i].gameObject.activeInHierarchy && elements[i].getData().getTID() == _towerTID)
			{
				return elements[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Towers whose controller reports isPreCreating are excluded, so only completed placements
	/// count.
	/// </summary>
	private int getTowersPlaced()
	{
		int placed = 0;
		System.Collections.Generic.IList<Building> towers = Singleton<BattleMap>.Instance.getAllBuidingsByType(_towerTID);
		for (int i = 0; i < towers.Count; i++)
		{
			if (!towers[i].getController().isPreCreating())
			{
				placed++;
			}
		}
		return placed;
	}

	/// <summary>
	/// Removes the shop limit in reverse order and stops Update.
	/// </summary>
	public void finishAllTutorial()
	{
		_building = false;
		GUIShop shop = Singleton<GUIManager>.Instance.getGUIShop();
		shop.modifyBuildingCanBuild(false, _towerTID);
		shop.canBuildAll(true);
		enabled = false;
	}
}
