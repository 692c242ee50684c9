/*
 * Holds one row of the trap table, with one row per trap level identified by TID and level. It
 * serves the ICommonModel, ICommonEffectModel and IUnitTransform interfaces. Some values are read
 * from other rows of the same trap. The description, resource type and pick-up, placing and appear
 * effects come from the level-1 row. The base export name comes from the first-level row. The
 * upgrade cost comes from the next level's BuildCost. Build time is assembled from four day, hour,
 * minute and second columns.
 */
using UnityEngine;

public class TrapModel : BaseModel<TrapModel>, ICommonEffectModel, ICommonModel, IUnitTransform
{	// data from the Excel columns (must match excel column name)
	public string   Name;
	public TID      TID;
	public string   TrapNameTID;
	public string   InfoTID;
	public string   ExportNameBase;
	public string   ExportName;
	public bool     AvailableInShop;
	public int      BuildTimeD;
	public int      BuildTimeH;
	public int      BuildTimeM;
	public int      BuildTimeS;
	public string   BuildResource;
	public int      BuildCost;
	public int      Damage;
	public int      DamageRadius;
	public int      TriggerRadius;
	public int      Width;
	public int      Height;
	public string   Effect;
	public string   Effect2;
	public string   DamageEffect;
	public bool     Passable;
	public bool     EjectVictims;
	public int      MinTriggerHousingLimit;
	public int      EjectHousingLimit;
	public string   ExportNameTriggered;
	public int      ActionFrame;
	public string   PickUpEffect;		// same as building
	public string   PlacingEffect;		// same as building
	public string   AppearEffect;		// same as building
	public float    Duration;
	public int      SpeedMod;			// for mines
	public int      DamageMod;			// for mines
	public bool     AirTrigger;			// for mines
	public bool     GroundTrigger;		// for mines
	public float    HitDelay;			// for mines
	public int      HitCnt;				// for mines
	public string   Projectile;			// for mines
	public int      TownHallLevel;
	public float	TriggerTargetPerSec;
	// for the unit transformation
	public string	Unit;
	public int 		HousingSpace;
	public int 		ConstructionXP;
	public string getName()
	{
		return this.Name;
	}
	
	public TID getTID()
	{
		return this.TID;
	}
	
	public string getDescription()
	{
		string infoName = TrapModel.getByTID(getTID(), 1).InfoTID;// because info tid is the same for all levels
		return TextModel.findByNameAndReplaceLbs(infoName);
	}
	
	public int getLevel()
	{
		return this.Level;
	}
	
	public int getTHLevel()
	{
		return TownHallLevel;
	}
	
	public EResource getResourceCost()
	{
		// Resource type and its string form read BuildResource from the level-1 row, so only that
		// row's value matters here. getBuildResource below instead returns this row's own column.
		return ParseUtils.parseEnum<EResource>(TrapModel.getByTID(this.TID, 1).BuildResource.ToUpper());
	}

	public string getResourceCostStr()
	{
        return TrapModel.getByTID(this.TID, 1).BuildResource;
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
		return BuildResource;
	}
	
	public int getResourcePerHour()
	{
        throw new System.NotImplementedException();
	}
	
	public int getCost()
	{
		return this.BuildCost;
	}
	
	/// <summary>
	/// The upgrade price is the BuildCost of the next level's row. When isUniqueLevel reports the
	/// TID as single-level, getBMNextLevel is not called and the cost stays 0.
	/// </summary>
	public int getUpgradeCost()
	{
		int cost = 0;
		if (TrapModel.isUniqueLevel(this.TID) == false)
		{
			cost = getBMNextLevel(this.TID).BuildCost;
		}
		return cost;
	}

	public int getHitPoints()
	{
		throw new System.NotImplementedException();
	}

	public int getHousingSpace()
	{
		return HousingSpace;
	}

	public string getExportNameBase()
	{
		// The base export name is read from the first-level row, so all levels share it.
		// getUISprite relies on this name to find the sprite file.
		return TrapModel.getBMFirstLevel(getTID()).ExportNameBase;
	}
	
	public string getExportName()
	{
		return ExportName;
	}
	
	public Point getBlockSize()
	{
		// Block size and total size both return Width by Height, so a trap has no margin around
		// its footprint.
		return new Point(Width, Height);
	}
	
	public Point getTotalSize()
	{
		return new Point(Width, Height);
	}

	public int getTotalUpgradeInSec(int level)
	{
		// Uses the row for the same TID at the requested level and returns that row's build time.
		TrapModel model = TrapModel.getByTID( this.TID, level );
		return model.getTotalUpgradeInSec();
	}

	public int getTotalUpgradeInSec()
	{
		// Example: BuildTimeD 1, BuildTimeH 2, BuildTimeM 30 and BuildTimeS 0 give
		// TimeUtils.DAY_SEC + 2 * TimeUtils.HOUR_SEC + 30 * TimeUtils.MIN_SEC seconds.
		return BuildTimeD * TimeUtils.DAY_SEC + BuildTimeH * TimeUtils.HOUR_SEC + BuildTimeM * TimeUtils.MIN_SEC + BuildTimeS;
	}
	
	public int getTotalRemoveInSec()
	{
        throw new System.NotImplementedException();
	}
	
	public int getConstructionXP()
	{
		return this.ConstructionXP;
	}
	
	public ICommonModel getNextLevel()
	{
		return getBMNextLevel(this.TID);
	}

	public ICommonModel getLastLevel()
	{
		return TrapModel.getBMLastLevel(this.TID);
	}
	
	public int getMinRange()
	{
		return 0;
	}
	
	public int getMaxRange()
	{
		// The range runs from 0 up to TriggerRadius. DamageRadius is not what is reported here.
		return this.TriggerRadius;
	}

	public bool isPassable()
	{
		return this.Passable;
	}

	public float getDamage()
	{
		return Damage;
	}

	public float getDuration()
	{
		return this.Duration;
	}

	public string getExportNameDestroyed()
	{
		// The destroyed-state art for a trap is its triggered export name.
		return this.ExportNameTriggered;
	}

	public Sprite getUISprite()
	{
		Sprite sprite;
		// Sprite lookup takes two steps. The sprite info for the first-level base name supplies
		// the file name. The frame for this level's ExportName is then looked up inside that file.
		SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(this.getExportNameBase());
		sprite = SpriteCache.Instance.spriteFrameByName(this.getExportName(), spriteInfo.fileName);
		return sprite;
	}

    #region IUnitTransformation
    /// <summary>
    /// The transformation maps onto trap columns. The unit name is Unit, the unit level is always
    /// 1, the duration is Duration (the same value getDuration returns), and the unit count is
    /// HitCnt.
    /// </summary>
    public string getUnitName()
    {
        return this.Unit;
    }

    public int getUnitLevel()
    {
        return 1;
    }

    public float getTransfDuration()
    {
        return Duration;
    }

    public int getMaxUnits()
    {
        return this.HitCnt;
    }
    #endregion

	public string getAttackEffect()
	{
		throw new System.NotImplementedException();
	}

	public string getHitEffect()
	{
		throw new System.NotImplementedException();
	}
	
	public string getDieEffect()
	{
		throw new System.NotImplementedException();
	}
	
	public string getPickUpEffect()
	{
		// Effect names come from the level-1 row, so levels share them. The placing and appear
		// effects below do the same.
		return TrapModel.getByTID(this.TID, 1).PickUpEffect;
	}
	
	public string getPlacingEffect()
	{
		return TrapModel.getByTID(this.TID, 1).PlacingEffect;
	}
	
	public string getAppearEffect()
	{
		return TrapModel.getByTID(this.TID, 1).AppearEffect;
	}
	
	public string getDestroyEffect()
	{
		throw new System.NotImplementedException();
	}
	
	public string getTravelingEffect()
	{
		throw new System.NotImplementedException();
	}
	
	public float getAttackSpeed()
	{
		throw new System.NotImplementedException();
	}
	
	public Sprite getUIBigSprite()
	{
		// The large UI sprite is the same frame returned by getUISprite.
		return this.getUISprite();
	}

    public string getNameTID()
    {
        // The name TID comes from TrapNameTID. The description uses InfoTID instead.
        return this.TrapNameTID;
    }		
}
