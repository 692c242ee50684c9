/*
 * Holds the data for one environment object that is cleared for a cost and exposes it through the
 * same ICommonEffectModel and ICommonModel interfaces as buildings. It answers name, TID, level,
 * clear cost and resource, sizes, passability, clear time and sprite queries from its fields.
 * Clear time is summed from day, hour, minute and second fields and can be converted to
 * milliseconds. The object is treated as its own last level, and its pick-up effect comes from the
 * level 1 record of its TID.
 */
using System;
using UnityEngine;

public class EnvironmentModel : BaseModel<EnvironmentModel>, ICommonEffectModel, ICommonModel {
	public string Name;
	public TID TID;
	public string EnvironmentNameTID;
	public string ExportName;
	public string ExportNameBase;
	public int ClearTimeSeconds;
	public int Width;
	public int Height;
	public int EnvWidth;
	public int EnvHeight;
	public float Red;
	public float Green;
	public float Blue;
	public float Alpha;
	public bool Passable;
	public bool Interactuable;
	public string ClearResource;
	public int ClearCost;
	public int ClearTimeD;
	public int ClearTimeH;
	public int ClearTimeM;
	public int ClearTimeS;
	public int RespawnWeight;
	/// <summary>
	/// The new modifier hides an inherited TownHallLevel member. Code reading through the base type
	/// sees the inherited member, not this field.
	/// </summary>
	public new int TownHallLevel;
	public bool DynamicSprite;
	public bool DynamicBlocking;
	public bool HasGround;
	public bool CountAsObstacle;
	public string PickUpEffect;

	public EnvironmentModel() {
		
	}
	
	/// <summary>
	/// Scales the second count by 1000. A 9-second removal gives 9000.
	/// </summary>
	public int getTotalRemoveInMS() {
		return getTotalRemoveInSec() * 1000;
	}

	#region ICommonEffectModel implementation

	public string getName() {
		return Name;
	}
	
	public TID getTID() {
		return TID;
	}
	
	public string getDescription() {
		throw new System.NotImplementedException();
	}
	
	public int getLevel() {
		return Level;
	}
	
	public int getTHLevel() {
		throw new System.NotImplementedException();
	}
	
	public EResource getResourceCost() {
		// Unlike buildings, the second argument passed to the parser is the GOLD enum name rather
		// than an empty string. ClearResource must be non-null because ToUpper is called on it.
		return ParseUtils.parseEnum<EResource>( ClearResource.ToUpper(), EResource.GOLD.ToString() );
	}

	public string getResourceCostStr() {
		return ClearResource;
	}

	public EResource getResourceProduced() {
		throw new System.NotImplementedException();
	}
	
	public EResource getManaResource()	{
		throw new System.NotImplementedException();
	}

	public int getResourcePerHour() {
		throw new System.NotImplementedException();
	}
	
	public int getCost() {
		return ClearCost;
	}
	
	public int getHitPoints() {
		throw new System.NotImplementedException();
	}
	
	public int getHousingSpace() {
		throw new System.NotImplementedException();
	}
	
	public string getExportNameBase() {
		return ExportNameBase;
	}
	
	public string getExportName() {
		return ExportName;
	}
	
	public Point getBlockSize() {
		// EnvWidth and EnvHeight form the block size, separate from the total Width and Height.
		return new Point(EnvWidth, EnvHeight);
	}
	
	public Point getTotalSize() {
		return new Point(Width, Height);
	}
	
	public string getBuildResource() {
		throw new System.NotImplementedException();
	}
	
	public int getUpgradeCost() {
		throw new System.NotImplementedException();
	}

	public int getTotalUpgradeInSec() {
		throw new System.NotImplementedException();
	}

	public int getTotalRemoveInSec() {
		// Subtracts one second after summing the parts, so ClearTimeS = 10 with the other parts at
		// 0 yields 9.
		return ClearTimeD * TimeUtils.DAY_SEC + ClearTimeH * TimeUtils.HOUR_SEC + ClearTimeM * TimeUtils.MIN_SEC + ClearTimeS - 1;
	}
	
	public int getConstructionXP() {
		throw new System.NotImplementedException();
	}
	
	public ICommonModel getNextLevel() {
		throw new System.NotImplementedException();
	}
	
	public ICommonModel getLastLevel() {
		// An environment object reports itself as its last level, so there is no sibling lookup.
		return this;
	}

	public int getTotalUpgradeInSec(int level) {
		throw new System.NotImplementedException();
	}

	public int getMinRange() {
		throw new System.NotImplementedException();
	}
	
	public int getMaxRange() {
		throw new System.NotImplementedException();
	}

	public bool isPassable() {
		// Passability comes from data here, while buildings always return false.
		return Passable;
	}

	public string getExportNameDestroyed() {
		throw new System.NotImplementedException();
	}

	public float getDamage() {
		throw new System.NotImplementedException();
	}

	public float getDuration() {
		throw new System.NotImplementedException();
	}

	public Sprite getUISprite() {
		Sprite sprite;
		// Unlike buildings, the atlas is found through this record's own ExportNameBase field, so
		// each environment type can use a different sprite sheet.
		SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(getExportNameBase());
		sprite = SpriteCache.Instance.spriteFrameByName(getExportName(), spriteInfo.fileName);
		return sprite;
	}

	public float getAttackSpeed() {
		throw new System.NotImplementedException();
	}
	
	public Sprite getUIBigSprite() {
		return getUISprite();
	}
	
	public string getAttackEffect() {
		throw new System.NotImplementedException();
	}
	
	public string getHitEffect() {
		throw new System.NotImplementedException();
	}

	public string getDieEffect() {
		throw new System.NotImplementedException();
	}

	public string getPickUpEffect() {
		// Reads the effect from the level 1 record of this TID, not from this instance's
		// PickUpEffect field.
		return getByTID( getTID(), 1 ).PickUpEffect;
	}

	public string getPlacingEffect() {
		throw new System.NotImplementedException();
	}

	public string getAppearEffect() {
		throw new System.NotImplementedException();
	}

	public string getDestroyEffect() {
		throw new System.NotImplementedException();
	}

	public string getTravelingEffect() {
		throw new System.NotImplementedException();
	}

	public string getNameTID() {
		return EnvironmentNameTID;
	}
	
	#endregion
}
