/*
 * Shows the icon of the unit a barrack is producing, using the UnitProduction in progress.
 */
using UnityEngine;

public class BHUDBarrackProductionUnitImage : BHUDProductionImage
{
	private string _currentIcon;

	protected override void listenToBuilding(bool listen)
	{
		Barrack barrack = (Barrack)_bmEntity;
		if (listen)
		{
			barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
		}
		else
		{
			barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
			barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
		}
	}

	protected override bool setIcon(Productions.Production production)
	{
		Productions.UnitProduction unitProduction = production as Productions.UnitProduction;
		// A non-unit production returns false, so the base class hides the image.
		if (unitProduction == null)
		{
			return false;
		}

		UnitPrototypeHelper.UnitPrototype prototype = unitProduction.getUnitProtoypeInProgress();
		UnitModel unitModel = BaseModel<UnitModel>.getByTID(prototype.tid, prototype.unitLevel);
		// The icon name is cached, so the sprite is looked up only when the unit in progress
		// changes.
		if (_currentIcon != unitModel.IconExportName)
		{
			_currentIcon = unitModel.IconExportName;
			_unitImage.sprite = SpriteCache.Instance.getGUISprite(_currentIcon);
		}
		return true;
	}
}
