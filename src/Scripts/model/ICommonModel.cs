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
	string getResourceCostStr();
	EResource getResourceProduced();
	EResource getManaResource();
	string getBuildResource();
	int getResourcePerHour();
	int getCost();
	int getUpgradeCost();

	int getHitPoints();
	int getHousingSpace();
	string getExportNameBase();
	string getExportName();
	string getExportNameDestroyed();
	Point getBlockSize();
	Point getTotalSize();

	int getTotalUpgradeInSec();
	int getTotalUpgradeInSec(int level);
	int getTotalRemoveInSec();
	int getConstructionXP();
	ICommonModel getNextLevel();
	ICommonModel getLastLevel();

	int getMinRange();
	int getMaxRange();
	bool isPassable();
	float getAttackSpeed();
	float getDamage();
	float getDuration();
	Sprite getUIBigSprite();
	Sprite getUISprite();
}
