/*
 * Makes the detectable buildings this spell triggers on undetectable for a time, and raises path
 * costs around the first of them. Each trigger hit on a detectable Building adds it to
 * _undetecBuildings and dispatches Msg_MakeBuildingUndetectable. The first hit also saves and
 * raises costs on the hierarchy navigation grid. Detection is restored by
 * enableBuildingsDetection, which runs after StartDelay plus DurationActive from init, after 0.1 s
 * from enableInmediateAllBuildings, or on trigger removal. Trigger removal also writes the saved
 * costs back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UndetectectableBuildingSpell : Spell
{	

	private List<Building> _undetecBuildings;
	/// <summary>
	/// Saved grid costs for the first building's rectangle plus a one-cell border, indexed from
	/// that border's corner.
	/// </summary>
	private Grid extraHrchCost;
	private bool canceled;
	
	public UndetectectableBuildingSpell()
	{
	}

	public override bool init(BattleMap world, SpellModel spellModel, Point centerCell)
	{
		base.init(world, spellModel, centerCell);
		StartCoroutine(enableBuildingsDetection(spellModel.StartDelay + spellModel.DurationActive));
		return true;
	}

	public void enableInmediateAllBuildings()
	{
		canceled = true;
		clear();
		StopCoroutine(enableBuildingsDetection(0.1f));
		StartCoroutine(enableBuildingsDetection(0.1f));
	}

	/// <summary>
	/// With recoverPreviousTID false, it saves and raises costs; with true, it copies the saved
	/// values back, so both calls must get the same building. Width and Height are divided by 4
	/// with integer division. For example, an 8×12 building covers 2×3 inner cells inside a 4×5
	/// area starting one cell left of and above hrchyCell.
	/// </summary>
	private void changeHrchCost(bool recoverPreviousTID, Building target)
	{
		Grid hrchyNavGrid = battleMap.map.hrchyNavGrid;
		Point hrchyCell = target.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		int startX = hrchyCell.x;
		int startY = hrchyCell.y;
		int widthCells = target.buildingModel.Width / 4;
		int heightCells = target.buildingModel.Height / 4;
		if (!recoverPreviousTID)
		{
			extraHrchCost = new Grid(target.buildingModel.Width / 4 + 2, target.buildingModel.Height / 4 + 2);
		}
		for (int i = 0; i < heightCells + 2; i++)
		{
			for (int j = 0; j < widthCells + 2; j++)
			{
				int gridX = startX + j - 1;
				int gridY = startY + i - 1;
				if (recoverPreviousTID)
				{
					int savedCost = extraHrchCost.getValue(j, i);
					hrchyNavGrid.setValue(gridX, gridY, savedCost);
					continue;
				}
				// Inner cells are set to 15. Border cells are set to 15 only when their cost was
				// 0, so existing border costs stay.
				bool isBorder = j == 0 || i == 0 || j == widthCells + 1 || i == heightCells + 1;
				int previousCost = hrchyNavGrid.getValue(gridX, gridY);
				extraHrchCost.setValue(j, i, previousCost);
				if (isBorder)
				{
					if (previousCost == 0)
					{
						hrchyNavGrid.setValue(gridX, gridY, 15);
					}
				}
				else
				{
					hrchyNavGrid.setValue(gridX, gridY, 15);
				}
			}
		}
	}

	protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
	{
		// After enableInmediateAllBuildings sets canceled, no further buildings are taken.
		if (canceled)
		{
			return;
		}
		// The cast throws if the entity is not a Building.
		Building building = (Building)mapGameEntity;
		if (building.isDetectable())
		{
			// Only the first building changes the grid, since extraHrchCost holds one saved area.
			if (_undetecBuildings == null)
			{
				_undetecBuildings = new List<Building>(1);
				changeHrchCost(false, building);
			}
			_undetecBuildings.Add(building);
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, building.getID(), MessageType.Msg_MakeBuildingUndetectable);
		}
	}

	private IEnumerator enableBuildingsDetection(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (_undetecBuildings != null)
		{
			for (int i = 0; i < _undetecBuildings.Count; i++)
			{
				Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, _undetecBuildings[i].getID(), MessageType.Msg_MakeBuildingDetectable);
			}
		}
	}

	public override void render()
	{
	}

	protected override void onRemoveTriggerHandler()
	{
		// The coroutine still waits on WaitForSeconds(0) before dispatching. The grid is restored
		// from _undetecBuildings[0], which is the building whose costs were saved.
		StartCoroutine(enableBuildingsDetection(0f));
		base.onRemoveTriggerHandler();
		if (_undetecBuildings != null)
		{
			changeHrchCost(true, _undetecBuildings[0]);
		}
	}

	public int getBuildingIgnoredAmount()
	{
		if (_undetecBuildings != null)
		{
			return _undetecBuildings.Count;
		}
		return 0;
	}

	/// <summary>
	/// Returns null if no building was affected.
	/// </summary>
	public List<Building> getBuildingIgnored()
	{
		return _undetecBuildings;
	}
}
