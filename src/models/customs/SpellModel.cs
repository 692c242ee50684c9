/*
 * Holds one row of the spell table and exposes it to the rest of the game through ICommonModel and
 * IUnitTransform. Most getters return a single column. Several getters derive their values
 * instead. Hit points and damage are taken from the UnitModel named in Unit, at UnitLevel, when
 * such a unit is found. Upgrade time is converted from hours to seconds. Rows for other levels of
 * the same spell are reached through the inherited lookups keyed by TID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellModel : BaseModel<SpellModel>, ICommonModel, IUnitTransform
{	// data from the Excel columns (must match excel column name)
	public string	Name;
	public TID		TID;
	public string	SpellNameTID;				
	public string	InfoTID;
	public bool		ShowInResearchLab;
	public int		SpellHouseLevel;
	public int		LaboratoryLevel;
	public int		UpgradeTimeH;
	public string	UpgradeResource;
	public int		UpgradeCost;
	public int		UpgradeExp;
	public int		UnitDamage;
	public int		BuildingDamage;
	public int		MinRadius;
	public int		Radius;
	public string	IconExportName;
	public string	BigPicture;
	public string	PreDeployEffect;
	public string	DeployEffect;
	public int		DeployEffect2Delay;
	public string	DeployEffect2;
	public string	HitEffect;
	public float	BuffTime;
	public float	DebugVisualEffectTime;
	public float	StartDelay;
	public float	DurationActive;
	public int		TriggerTargetPerSec;
	public bool		Shared;
	public AffectToTeam		AffectTeam;
	public AffectToEntities	AffectEntities;
	// specific for the IUnitTransformation
	public float	UnitDuration;
	public int		MaxUnits;
	public int		ManaCost;
	public string	Unit;
	public int		UnitLevel;
	// specific for the faction buffs
	public int		DamageIncPC;
	public int		AttackSpeedIncPC;
	public int		MovSpeedIncPC;
	public int		DamageReducePC;

	/// <summary>
	/// Calls made through an IUnitTransform reference land on these explicit implementations. They
	/// forward to the public getters further down, so interface callers and direct callers read the
	/// same fields.
	/// </summary>
	string IUnitTransform.getUnitName()
	{
        return getUnitName();
	}
	
	int IUnitTransform.getUnitLevel()
	{
        return getUnitLevel();
	}
	
	float IUnitTransform.getTransfDuration()
	{
        return getTransfDuration();
	}
	
	int IUnitTransform.getMaxUnits()
	{
        return getMaxUnits();
	}

	/// <summary>
	/// Builds a new list each call. It holds every row whose Shared column is set, in table order.
	/// The list is empty, not null, when no row is shared.
	/// </summary>
	public static List<SpellModel> getAllSharedTriggerInfo()
	{
		List<SpellModel> results = new List<SpellModel>();
		List<SpellModel> allSpellModels = SpellModel.getAllExcelRows();
		for( int ii = 0; ii < allSpellModels.Count; ii ++)
		{	
			if( allSpellModels[ii].Shared )
			{
				results.Add(allSpellModels[ii]);
			}
		}
		return results;
	}
    /* implement IUnitTransform */
    public string getUnitName()
    {
        return this.Unit;
    }

    public int getUnitLevel()
    {
        return UnitLevel;
    }

    public float getTransfDuration()
    {
        return UnitDuration;
    }

    public int getMaxUnits()
    {
        return MaxUnits;
    }

	/// <summary>
	/// Fixed at 1 for every spell row; no column feeds it.
	/// </summary>
	public float getAttackSpeed()
	{
		return 1;
	}

	/// <summary>
	/// The large UI sprite is the same icon sprite returned by getUISprite.
	/// </summary>
	public Sprite getUIBigSprite()
	{
		return this.getUISprite();
	}

	public string getExportNameDestroyed()
	{
        throw new System.NotImplementedException();
	}

    /* implement ICommonModel */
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
		return TextModel.findByNameAndReplaceLbs(InfoTID);
	}

	public int getLevel()
	{
		// Level is not declared in this class, so it is the inherited per-row level.
		return this.Level;
	}

	/// <summary>
	/// The level requirement reported for a spell is its LaboratoryLevel column.
	/// </summary>
	public int getTHLevel()
	{
		return this.LaboratoryLevel;
	}

	public EResource getResourceCost()
	{
		// The column is upper-cased before parsing, so its spelling in the table need not match
		// the case of the EResource member names. A null UpgradeResource would throw at ToUpper.
		return ParseUtils.parseEnum<EResource>(UpgradeResource.ToUpper());
	}

	public string getResourceCostStr()
	{
		return UpgradeResource;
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
		// The cost of deploying the spell is its ManaCost. The upgrade price is reported
		// separately by getUpgradeCost.
		return this.ManaCost;
	}
	
	public int getUpgradeCost()
	{
		return this.UpgradeCost;
	}

	/// <summary>
	/// Hit points come from the unit the spell transforms into. The result stays 0 when Unit is
	/// empty or when UnitModel.FindByName returns null for that name and level.
	/// </summary>
	public int getHitPoints()
	{
		int hp = 0;
		if( string.IsNullOrEmpty(this.Unit) == false )
		{
			ICommonModel unit = UnitModel.FindByName(this.Unit, this.UnitLevel);
			if( unit != null )
			{
				hp = unit.getHitPoints();
			}
		}
		return hp;
	}

	public int getHousingSpace()
	{
        throw new System.NotImplementedException();
	}

	public string getExportNameBase()
	{
		return IconExportName;
	}
	
	public string getExportName()
	{
		return IconExportName;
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
		// Example: UpgradeTimeH 3 gives 3 * TimeUtils.HOUR_SEC seconds.
		return UpgradeTimeH * TimeUtils.HOUR_SEC;
	}
	
	public int getTotalUpgradeInSec(int level)
	{
		// Uses the row for the same TID at the given level, so the result comes from that level's
		// UpgradeTimeH, not from this row's.
		return SpellModel.getByTID(getTID(), level ).getTotalUpgradeInSec();
	}
	
	public int getTotalRemoveInSec()
	{
        throw new System.NotImplementedException();
	}
	
	public int getConstructionXP()
	{
		return UpgradeExp;
	}
	
	public ICommonModel getNextLevel()
	{
		return getBMNextLevel( getTID() );
	}

	public ICommonModel getLastLevel()
	{
		return SpellModel.getBMLastLevel( getTID() );
	}
	
	public int getMinRange()
	{
        throw new System.NotImplementedException();
	}
	
	public int getMaxRange()
	{
 		// Only Radius is reported as the range.
 		return this.Radius;
	}

	public bool isPassable()
	{
        throw new System.NotImplementedException();
	}

	/// <summary>
	/// The default is BuildingDamage. It is replaced by the transformation unit's damage when Unit
	/// names a unit that is found. Example: BuildingDamage 50 with Unit empty returns 50.
	/// </summary>
	public float getDamage()
	{
		float dmg = BuildingDamage;
		if( string.IsNullOrEmpty(this.Unit) == false )
		{
			ICommonModel unit = UnitModel.FindByName(this.Unit, this.UnitLevel);
			if( unit != null )
			{
				dmg = unit.getDamage();
			}
		}
		return dmg;
	}

	public float getDuration()
	{
		return DurationActive;
	}

	public Sprite getUISprite()
	{
		// The icon is looked up in the GUI sprite cache by IconExportName, through getExportName.
		Sprite sprite = SpriteCache.Instance.getGUISprite( getExportName() );
		return sprite;
	}

    public string getNameTID()
    {
        return this.SpellNameTID;
    }		
}
