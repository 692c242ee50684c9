/*
 * Holds one level's data for a building type as public fields and answers the ICommonEffectModel
 * and ICommonModel queries from them. Levels of the same type share a TID and are fetched through
 * the inherited getByTID, getAllLevelsByTID and getLevelCount lookups. Next, first and last level,
 * upgrade cost and spell unlock levels therefore come from sibling records, not this one.
 * Description and effect names are read from the level 1 record, while stats, costs and times come
 * from the current level. Resource strings are upper-cased and parsed into EResource on every
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingModel : BaseModel<BuildingModel>, ICommonEffectModel, ICommonModel {
	public string Name;
	public TID TID;
	public string BuildingNameTID;
	public string InfoTID;
	public string BuildingClass;
	public bool AvailableInShop;
	public string ExportName;
	public int BuildTimeD;
	public int BuildTimeH;
	public int BuildTimeM;
	public int BuildTimeS;
	public string BuildResource;
	public  int BuildCost;
	public  int TownHallLevel;
	public  int Width;
	public  int Height;
	public  int MaxStoredGold;
	public  int MaxStoredFood;
	public  int HousingSpace;
	public  string ProducesResource;
	public  int ResourcePerHour;
	public  int ResourceMax;
	public  int UnitProduction;
	public  int Hitpoints;
	public  int RegenTime;
	public  int AttackRange;
	public  float AttackSpeed;
	public  int Damage;
	public  string DestroyEffect;
	public  string AttackEffect;
	public  string HitEffect;
	public  string Projectile;
	public  string ExportNameDamaged;
	public  int BuildingW;
	public  int BuildingH;
	public  string ExportNameBase;
	public  int MinAttackRange;
	public  int DamageRadius;
	public string PickUpEffect;
	public string PlacingEffect;
	public int ConstructionXP;
	public bool Locked;
	// Magic Machine Stuff
	public int MaxMana;
	public int MaxManaStolen;
	public int ManaTrainingTime;
	public int ManaTrainingCost;
	public string ManaResource;

	public bool ImmuneToSpells;
	public string ChestStolen;
	public int ChestStolenLvl;

	public float ConeAngleD;

	// Magic Defense
	public int NumSpells;
	public float IceTime;
	public int IceSpeedInc;
	public int IceAttackSpeedInc;

	// economic
	public string DefaultUnit;

	public BuildingModel() {

	}
	
	#region BASE METHODS

	/// <summary>
	/// Looks up the sibling record one level above this one under the same TID.
	/// </summary>
	public BuildingModel getBMNextLevel(){
		return getByTID ( TID, Level + 1);
	}

	public BuildingModel getBMFirstLevel(){
		return getByTID ( TID, 1 );
	}
	
	/// <summary>
	/// Asks for the level numbered one below the count that getLevelCount reports for this TID.
	/// </summary>
	public BuildingModel getBMLastLevel(){
		return getByTID ( TID, getLevelCount(TID)-1 );
	}

	/// <summary>
	/// index represents the number of spell
	/// return -1 if there were no matches found
	/// </summary>
	public int getLevelToUnlockEquipByPos(int index){
		// Walks every level of this building's TID in list order and stops at the first one that
		// has enough spell slots for the requested position.
		IList<BuildingModel> list = getAllLevelsByTID(TID);
		for ( int i = 0; i < list.Count; i++ )	{
			// Position index is zero-based, so index 2 needs NumSpells of at least 3. With
			// NumSpells of [1,1,2,3] it matches at i = 3 and returns 4, the one-based position in
			// the list.
			if ( list[i].NumSpells >= index + 1 ){
				return (i+1);
			}
		}
		return -1;
	}
	#endregion BASE METHODS

	#region ICommonEffectModel implementation

	public string getName()	{
		return Name;
	}
	public TID getTID() {
		return TID;
	}
	public int getLevel()	{
		return Level;
	}


	public int getTHLevel ()	{
		return TownHallLevel;
	}
	
	public string getDescription () {
		// Reads InfoTID from the level 1 record rather than this level, so the text key on higher
		// levels is ignored. TextModel then resolves the key into the displayed text.
		string description = getByTID( getTID(), 1 ).InfoTID;
		return TextModel.findByNameAndReplaceLbs(description);
	}

	public EResource getResourceProduced() {
		// Calls ToUpper on ProducesResource, so it must be non-null. The upper-case form is
		// matched against the EResource names, with an empty string as the second argument.
		return ParseUtils.parseEnum<EResource>( ProducesResource.ToUpper(),"" );
	}

	public EResource getManaResource()	{
		return ParseUtils.parseEnum<EResource>( ManaResource.ToUpper(), string.Empty );
	}

	public string getBuildResource()	{
		return BuildResource;
	}

	public int getResourcePerHour()	{
		return ResourcePerHour;
	}
	
	public int getHitPoints()	{
		return Hitpoints;
	}
	
	public int getHousingSpace()	{
		return HousingSpace;
	}
	
	public Point getBlockSize()	{
		// BuildingW and BuildingH give the block size, which is kept separate from the total Width
		// and Height footprint returned below.
		return new Point( BuildingW, BuildingH);
	}
	
	public Point getTotalSize()	{
		return new Point(Width, Height);
	}

	public EResource getResourceCost() {
		return ParseUtils.parseEnum<EResource>( BuildResource.ToUpper(),"" );
	}

	public string getResourceCostStr() {
		return BuildResource;
	}

	public int getCost()	{
		return BuildCost;
	}

	public int getUpgradeCost()	{
		int cost = 0;

		// A unique-level TID has no next record to read, so the cost stays 0. Otherwise the next
		// level's BuildCost is what this level costs to upgrade.
		if ( isUniqueLevel (TID) == false)
			cost = getBMNextLevel( TID ).BuildCost;

		return cost;
	}

	public string getExportNameBase() {
		// Returns a fixed atlas name rather than the ExportNameBase field. getUISprite relies on
		// this to find which sprite sheet holds every building frame.
		return "buildings_and_misc";
	}

	public string getExportName()	{
		return ExportName;
	}

	public int getTotalUpgradeInSec(int level)	{
		BuildingModel building = getByTID( TID, level );
		return building.getTotalUpgradeInSec();
	}

	public int getTotalUpgradeInSec()	{
		// Adds the four build-time parts using the TimeUtils unit constants. For example,
		// BuildTimeH = 2 and BuildTimeS = 30 give 2 * HOUR_SEC + 30.
		return ( BuildTimeD * TimeUtils.DAY_SEC + BuildTimeH *TimeUtils.HOUR_SEC + BuildTimeM * TimeUtils.MIN_SEC + BuildTimeS );
	}
	
	public int getConstructionXP() {
		return ConstructionXP;
	}	
	
	public int getTotalRemoveInSec() {
		throw new NotImplementedException();
	}

	
	public ICommonModel getNextLevel() {
		return getBMNextLevel(TID);
	}
	
	public ICommonModel getLastLevel() {
		return getBMLastLevel(TID);
	}

	public int getMinRange() {
		return MinAttackRange;
	}
	
	public int getMaxRange() {
		return AttackRange;
	}

	/// <summary>
	/// Buildings report as not passable whatever their data says.
	/// </summary>
	public bool isPassable() {
		return false;
	}
	
	public float getDamage() {
		return Damage;
	}

	public float getDuration() {
		throw new NotImplementedException();
	}

	public Sprite getUISprite() {
		Sprite sprite;
		// Two-step lookup: the atlas info is found by the base export name, then the frame named
		// by ExportName is taken from that atlas file.
		SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(getExportNameBase());
		sprite = SpriteCache.Instance.spriteFrameByName(getExportName(), spriteInfo.fileName);
		return sprite;
	}

	public float getAttackSpeed() {
		return AttackSpeed;
	}
	
	public Sprite getUIBigSprite() {
		return getUISprite();
	}

	public string getExportNameDestroyed() {
		return ExportNameDamaged;
	}

	public string getNameTID() {
		return BuildingNameTID;
	}
	
	public string getAttackEffect() {
		// Like the other effect getters here, this reads the level 1 record. Effect fields set on
		// higher levels are not used by these getters.
		return getByTID( getTID(), 1 ).AttackEffect;
	}
	
	public string getHitEffect() {
		return getByTID( getTID(), 1 ).HitEffect;
	}

	public string getDieEffect() {
		throw new NotImplementedException();
	}

	public string getPickUpEffect() {
		return getByTID( getTID(), 1 ).PickUpEffect;
	}

	public string getPlacingEffect() {
		return getByTID( getTID(), 1 ).PlacingEffect;
	}

	public string getAppearEffect() {
		throw new NotImplementedException();
	}

	public string getDestroyEffect() {
		return getByTID( getTID(), 1 ).DestroyEffect;
	}

	public string getTravelingEffect() {
		throw new NotImplementedException();
	}

	
	#endregion

}
