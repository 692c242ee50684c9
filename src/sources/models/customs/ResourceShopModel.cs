/*
 * Maps a resource shop table row onto ICommonModel. The row carries a name, a TID, a text key, the
 * resource it concerns, a capacity percentage and icon export names. Of the interface members,
 * getName, getNameTID and getTID are the ones that hand back row data, so code that lists or
 * identifies shop entries through ICommonModel should stick to those three.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceShopModel : BaseModel<ResourceShopModel>, ICommonModel
{
	// data from the Excel columns (must match excel column name)
	public string	Name;
	public TID		TID;
	public string	TIDName;
	/// <summary>
	/// Resource is stored as text. Code that needs an EResource has to parse it, the way
	/// ResourceModel.getResourceIcon(string) uppercases and parses its argument.
	/// </summary>
	public string	Resource;
	/// <summary>
	/// Stored as a whole-number percentage, as the column name and int type give it.
	/// </summary>
	public int		CapacityPercentage;
	public string   IconSWF;
	public string   IconExportName;

	public string getName()
	{
		return this.Name;
	}

	/// <summary>
	/// Returns the TIDName key, not translated text. The display string comes from a TextModel
	/// lookup of this key.
	/// </summary>
	public string getNameTID()
	{
		return this.TIDName;
	}		

	/// <summary>
	/// TID identifies the shop entry's table row, as it does for the other row types here.
	/// </summary>
	public TID getTID()
	{
		return this.TID;
	}		
	
	public string getDescription()
	{
		throw new System.NotImplementedException();
	}
	
	public int getLevel()
	{
		throw new System.NotImplementedException();
	}
	
	public int getTHLevel()
	{
		throw new System.NotImplementedException();
	}
	
	public EResource getResourceCost()
	{
		throw new System.NotImplementedException();
	}

	public string getResourceCostStr()
	{
		throw new System.NotImplementedException();
	}
	
	public EResource getResourceProduced()
	{
		throw new System.NotImplementedException();
	}
	
	public EResource getManaResource()
	{
		throw new System.NotImplementedException();
	}
	
	public string getBuildResource()
	{
		throw new System.NotImplementedException();
	}

	public int getResourcePerHour()
	{
		throw new System.NotImplementedException();
	}
	
	public int getCost()
	{
		throw new System.NotImplementedException();
	}
	
	public int getUpgradeCost()
	{
		throw new System.NotImplementedException();
	}

	public int getHitPoints()
	{
		throw new System.NotImplementedException();
	}

	public int getHousingSpace()
	{
		throw new System.NotImplementedException();
	}

	public string getExportNameBase()
	{
		throw new System.NotImplementedException();
	}

	public string getExportName()
	{
		throw new System.NotImplementedException();
	}

	public string getExportNameDestroyed()
	{
		throw new System.NotImplementedException();
	}

	public Point getBlockSize()
	{
		throw new System.NotImplementedException();
	}
	
	public Point getTotalSize()
	{
		throw new System.NotImplementedException();
	}

	public int getTotalUpgradeInSec()
	{
		throw new System.NotImplementedException();
	}
	
	public int getTotalUpgradeInSec(int level)
	{
		throw new System.NotImplementedException();
	}
	
	public int getTotalRemoveInSec()
	{
		throw new System.NotImplementedException();
	}
	
	public int getConstructionXP()
	{
		throw new System.NotImplementedException();
	}
	
	public ICommonModel getNextLevel()
	{
		throw new System.NotImplementedException();
	}
	
	public ICommonModel getLastLevel()
	{
		throw new System.NotImplementedException();
	}
	
	public int getMinRange()
	{
		throw new System.NotImplementedException();
	}
	
	public int getMaxRange()
	{
		throw new System.NotImplementedException();
	}

	public bool isPassable()
	{
		throw new System.NotImplementedException();
	}

	public float getAttackSpeed()
	{
		throw new System.NotImplementedException();
	}
	
	public float getDamage()
	{
		throw new System.NotImplementedException();
	}

	public float getDuration()
	{
		throw new System.NotImplementedException();
	}

	public Sprite getUIBigSprite()
	{
		throw new System.NotImplementedException();
	}

	public Sprite getUISprite()
	{
		throw new System.NotImplementedException();
	}
}
