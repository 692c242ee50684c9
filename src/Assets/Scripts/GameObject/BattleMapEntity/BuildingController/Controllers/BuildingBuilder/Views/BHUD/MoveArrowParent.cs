/*
 * Keeps an arrow at the selected entity's center, moves it on every can-build notification, and
 * hides it when the entity is deselected.
 */
using UnityEngine;

public class MoveArrowParent : MonoBehaviour
{
	private BattleMapGameEntity _battleMapEntity;

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (_battleMapEntity != null)
		{
			_battleMapEntity.getListenersInterface().removeCanBuildListener(moveBuilding);
		}

		if (selected)
		{
			_battleMapEntity = battleMapEntity;
			// Priority 1 sorts this listener after default-priority (0) listeners and before
			// CAN_BUILD (2).
			_battleMapEntity.getListenersInterface().addCanBuildListener(moveBuilding, 1);
			setPosition();
			gameObject.SetActive(true);
		}
		else
		{
			_battleMapEntity = null;
			gameObject.SetActive(false);
		}
	}

	private bool moveBuilding(bool canBuild)
	{
		setPosition();
		// Returning true never vetoes the combined result of notifyCanBuild.
		return true;
	}

	private void setPosition()
	{
		CSTransform.setPosition(transform, _battleMapEntity.getCenter());
	}
}
