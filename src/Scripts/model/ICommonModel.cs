/*
 * Common read-only view over a leveled game model: names and export names, costs and resources,
 * hit points, size, upgrade and remove times, damage, duration and a UI sprite, plus links to
 * other level models.
 */
using UnityEngine;

public interface ICommonModel
{
	string getName();
	string getNameTID();
	TID getTID();
	string getDescription();
	int getLevel();
	int getTHLevel();

	EResource getResourceCost();
	EResource getResourceProduced();
	int getCost();
	int getUpgradeCost();

	int getHitPoints();
	int getHousingSpace();
	string getExportNameBase();
	string getExportName();
	string getExportNameDestroyed();
	Point getTotalSize();

	int getTotalUpgradeInSec();
	int getTotalUpgradeInSec(int level);
	int getTotalRemoveInSec();
	int getConstructionXP();
	ICommonModel getNextLevel();
	ICommonModel getLastLevel();

	float getDamage();
	float getDuration();
	Sprite getUISprite();
}
