/*
 * Holds one row of the shield table and exposes it through ICommonModel. A shield is always priced
 * in gems, and getCost returns the Gems column. Its duration is TimeH converted to seconds. Every
 * shield shows the same shop description text, whatever its row. Two export-name getters read
 * different columns. getExportNameBase returns the icon column and getExportName returns
 * ExportName. The name TID comes from the InfoName column.
 */
using UnityEngine;

public class ShieldModel : BaseModel<ShieldModel>, ICommonModel
{	// data from the Excel columns (must match excel column name)
	public string	Name;
	public TID		TID;
	public string	InfoName;
	public int		TimeH;
	public int		Gems;
	public string	ExportName;
	public string   IconExportName;
	public int      CooldownS;
	public bool		ShowInShop;
	

	public string getName()
	{
		return this.Name;
	}
	
	public string getNameTID()
	{
		return this.InfoName;
	}		
	
	public TID getTID()
	{
		return this.TID;
	}
	
	public string getDescription()
	{
		// The TID is fixed rather than read from a column, so every shield row returns the same
		// description.
		return TextModel.findByNameAndReplaceLbs(TID.TID_SHOP_SHIELD_TEXT);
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
		// Always GEMS, whatever the row holds. The amount itself comes from getCost.
		return EResource.GEMS;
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
		return Gems;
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

	/// <summary>
	/// Returns IconExportName, while getExportName returns ExportName. Callers asking for the base
	/// name receive the icon, not the main art.
	/// </summary>
	public string getExportNameBase()
	{
		return IconExportName;
	}

	public string getExportName()
	{
		return ExportName;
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
		// Hours are converted to seconds and returned as a float. Example: TimeH 2 gives 2 *
		// TimeUtils.HOUR_SEC.
		return TimeH * TimeUtils.HOUR_SEC;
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
