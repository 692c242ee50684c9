/// <summary>
/// Holds one level of a unit's stats and effects, and answers the ICommonModel and IUnitTransform
/// queries from them. OnLoadComplete builds four units in code (Worker, Villager, Scout, Donkey),
/// each as its only level in a one-element list under cacheSeqLevels["Name"], keyed by name. Most
/// getters return a field directly. The effect getters and the level-taking upgrade time instead
/// look up another entry by TID through the base class.
/// </summary>
public class UnitModel : BaseModel<UnitModel>, ICommonEffectModel, ICommonModel, IUnitTransform {
    public const string PREFERED_TARGET_BUILDING = "Building";

    public string Name;
    public TID TID;
    public string CharacterNameTID;
    public string InfoTID;
    public string SWF;
    public string UnitType;
    public int HousingSpace;
    public int BuildingUnlockLevel;
    public int ResearchLabLevel;
    public float Speed;
    public int Hitpoints;
    public int TrainingTime;
    public string TrainingResource;
    public int TrainingCost;
    public int UpgradeTimeH;
    public string UpgradeResource;
    public int UpgradeCost;
    public int UpgradeExp;
    public int AggroRange;
    public int AttackRange;
    public float AttackSpeed;
    public int Damage;
    public int DamageRadius;
    public bool SelfAsAoeCenter;
    public string MeleeCombatRange;
    public int PreferedTargetDamageMod;
    public string ExportNameBase;
    public string IconExportName;
    public string BigPicture;
    public string Projectile;
    public string PreferedTargetBuildingClass;
    public string PreferedTargetBuildingClassDamage;
    public string DeployEffect;
    public string AttackEffect;
    public string HitEffect;
    public bool IsFlying;
    public bool AirTargets;
    public bool GroundTargets;
    public int AttackCount;
    public string DieEffect;

    public int Width;
    public int Height;
    public float Red;
    public float Green;
    public float Blue;

    public int MapRepresentation;

    public int DieDamage;
    public int DieDamageRadius;
    public float DieDamageDelay;

    public UnitModel() {

    }

    /// <summary>
    /// Needs cacheSeqLevels["Name"] to exist before the call.
    /// </summary>
    public static void OnLoadComplete() {
        UnitModel unit = new UnitModel();
        unit.Name = "Worker";
        unit.Level = 1;
        unit.TID = TID.TID_WORKER;
        unit.ExportNameBase = "units_projectiles_carts";
        // UnitType and MeleeCombatRange are set to empty strings rather than left null, so
        // showInResearchLab returns false for these units.
        unit.UnitType = string.Empty; 
        unit.Red = 1.0f;
        unit.Width = 1;
        unit.Height = 1;
        unit.Green = 1.0f;
        unit.Blue = 1.0f;
        unit.Speed = 1.0f;
        unit.MeleeCombatRange = string.Empty;
        // Capacity 1 because each of these units has exactly one level, Level 1.
        var units = new System.Collections.Generic.List<UnitModel>(1);
        units.Add(unit);
        cacheSeqLevels ["Name"].Add(unit.Name, units);

        unit = new UnitModel();
        unit.Name = "Villager";
        unit.UnitType = string.Empty;
        unit.Level = 1;
        unit.TID = TID.TID_VILLAGER;
        unit.MeleeCombatRange = string.Empty;
        unit.ExportNameBase = "units_projectiles_carts";
        units = new System.Collections.Generic.List<UnitModel>(1);
        units.Add(unit);
        cacheSeqLevels ["Name"].Add(unit.Name, units);

        unit = new UnitModel();
        unit.Name = "Scout";
        unit.UnitType = string.Empty;
        unit.TID = TID.TID_SCOUTER;
        unit.ExportNameBase = "units_projectiles_carts";
        // Scout and Donkey set MapRepresentation to 1, while Worker and Villager keep the default
        // 0.
        unit.MapRepresentation = 1;
        unit.Level = 1;
        unit.MeleeCombatRange = string.Empty;
        units = new System.Collections.Generic.List<UnitModel>(1);
        units.Add(unit);
        cacheSeqLevels ["Name"].Add(unit.Name, units);

        unit = new UnitModel();
        unit.Name = "Donkey";
        unit.UnitType = string.Empty;
        unit.TID = TID.TID_DONKEY;
        unit.ExportNameBase = "units_projectiles_carts";
        unit.MapRepresentation = 1;
        unit.Level = 1;
        unit.MeleeCombatRange = string.Empty;
        units = new System.Collections.Generic.List<UnitModel>(1);
        units.Add(unit);
        cacheSeqLevels ["Name"].Add(unit.Name, units);
    }

    /// <summary>
    /// True for every target when PreferedTargetBuildingClassDamage equals "Building". Otherwise it
    /// is true only when targetName matches that field exactly and case-sensitively. For example,
    /// "Wall" matches "Wall" but not "wall".
    /// </summary>
    public bool isPreferedTarget (string targetName) {
        return PreferedTargetBuildingClassDamage.Equals (PREFERED_TARGET_BUILDING) || targetName.Equals(PreferedTargetBuildingClassDamage);
    }

    public bool showInResearchLab () {
        // Only Attack and Defense qualify; Monster, Spell, empty and null types all give false.
        return !string.IsNullOrEmpty(UnitType) && (UnitType.Equals(UnitTypeStr.Attack) || UnitType.Equals(UnitTypeStr.Defense));

    }

    public class UnitTypeStr {
        public const string Attack = "Attack";
        public const string Defense = "Defense";
        public const string Monster = "Monster";
        public const string Spell = "Spell";
    }


    #region ICommonModel implementation
    public string getName () {
        return this.Name;
    }

    public TID getTID () {
        return this.TID;
    }

    public string getDescription () {
        // Looks up InfoTID through TextModel instead of returning stored text.
        return TextModel.findByNameAndReplaceLbs(this.InfoTID);
    }

    public int getLevel () {
        return this.Level;
    }

    /// <summary>
    /// The TH level is read from ResearchLabLevel.
    /// </summary>
    public int getTHLevel () {
        return this.ResearchLabLevel;
    }

    public EResource getResourceCost () {
        // Upper-cases UpgradeResource before parsing, so "elixir" and "Elixir" give the same enum
        // name.
        return ParseUtils.parseEnum<EResource>(this.UpgradeResource.ToUpper());
    }
    
    public string getResourceCostStr () {
        return this.UpgradeResource;
    }

    public int getUpgradeCost () {
        return this.UpgradeCost;
    }

    public int getHitPoints () {
        return this.Hitpoints;
    }

    public int getHousingSpace () {
        return this.HousingSpace;
    }

    public string getExportNameBase () {
        // Returns IconExportName, the same value as getExportName; getUISprite uses it as the
        // sprite key.
        return this.IconExportName;
    }

    public int getTotalUpgradeInSec () {
        // UpgradeTimeH is in hours; for example, 3 gives 3 * TimeUtils.HOUR_SEC seconds.
        return this.UpgradeTimeH * TimeUtils.HOUR_SEC;
    }

    public int getTotalUpgradeInSec (int level) {
        // Ignores this instance's level: it fetches the entry for this TID at the given level and
        // converts that entry's hours.
        return getByTID(getTID(), level).getTotalUpgradeInSec();
    }

    public int getConstructionXP () {
        return this.UpgradeExp;
    }

    public ICommonModel getNextLevel () {
        // Only the TID is passed to the base-class helper.
        return getBMNextLevel(TID);
    }

    public ICommonModel getLastLevel () {
        return getBMLastLevel(TID);
    }

    public int getMaxRange () {
        return this.AttackRange;
    }

    public float getDamage () {
        // Damage is stored as an int and widened to float.
        return this.Damage;
    }

    public UnityEngine.Sprite getUISprite () {
        var s = SpriteCache.Instance.getGUISprite(this.getExportNameBase());
        return s;
    }

    public float getAttackSpeed () {
        return this.AttackSpeed;
    }

    public UnityEngine.Sprite getUIBigSprite () {
        var s = SpriteCache.Instance.spriteByName(this.BigPicture);
        return s;
    }

    public string getAttackEffect () {
        // Effect names always come from the level-1 entry for this TID, whatever level this
        // instance is.
        return UnitModel.getByTID(this.TID, 1).AttackEffect;
    }

    public string getHitEffect () {
        return UnitModel.getByTID(this.TID, 1).HitEffect;
    }

    public string getDieEffect () {
        return UnitModel.getByTID(this.TID, 1).DieEffect;
    }

    public EResource getResourceProduced () {
        throw new System.NotImplementedException();
    }

    public int getCost () {
        return this.TrainingCost;
    }

    public string getExportName () {
        return this.IconExportName;
    }

    public string getExportNameDestroyed () {
        // Always returns null, so callers must handle a missing name.
        return null;
    }

    public Point getTotalSize () {
        // Among the units from OnLoadComplete, only Worker is 1 by 1; the others keep 0 by 0.
        return new Point(this.Width, this.Height);
    }

    public int getTotalRemoveInSec () {
        return 0;
    }

    public float getDuration () {
        return 0;
    }
    #endregion


    #region IUnitTransform implementation

    public string getNameTID () {
        return CharacterNameTID;
    }

    public bool isUnitFromSpell() {
        // Only the dog and chicken TIDs count as units that come from a spell.
        return TID == TID.TID_DOG || TID == TID.TID_CHICKEN;
    }

    public string getUnitName () {
        return this.Name;
    }

    public int getUnitLevel () {
        return this.Level;
    }

    /// <summary>
    /// Both the transform duration and the unit cap are reported as 0.
    /// </summary>
    public float getTransfDuration () {
        return 0;
    }

    public int getMaxUnits () {
        return 0;
    }

    #endregion
}
