/*
 * Describes one piece of hero equipment as a data row with no behaviour. It holds the slot it
 * fits, a level requirement, build and decompose times, and material amounts. It also records
 * which heroes can wear it and Min/Max ranges for each stat bonus, for the hero and for an
 * affected unit, plus a special effect with a level range.
 */
using UnityEngine;

public class HeroItemModel : BaseModel<HeroItemModel>
{
    /// <summary>
    /// Stored as a byte. None is 0, and Size, listed last, equals 7, the count of members before
    /// it.
    /// </summary>
    public enum SlotName : byte
    {
        None,
        Helmet,
        Body,
        Boots,
        Necklace,
        Gloves,
        Ring,
        Size
    }

    public string Name;
    public string ExportName;
    
    public SlotName Slot;
    public string ItemType;

    public int HeroLevelReq;

    /// <summary>
    /// Build and decompose times are each split across three integer fields.
    /// </summary>
    public int BuildTimeD;
    public int BuildTimeH;
    public int BuildTimeM;

    public int BuildCostMaterialA;
    public int BuildCostMaterialB;
    public int BuildCostMaterialC;
    public int BuildCostMaterialD;
    public int BuildCostMaterialE;
    public int BuildCostMaterialF;

    public int DecomposeTimeD;
    public int DecomposeTimeH;
    public int DecomposeTimeM;

    /// <summary>
    /// The A to F decompose materials mirror the six build cost fields above.
    /// </summary>
    public int DecomposeMaterialA;
    public int DecomposeMaterialB;
    public int DecomposeMaterialC;
    public int DecomposeMaterialD;
    public int DecomposeMaterialE;
    public int DecomposeMaterialF;

    public bool FitHeroA;
    public bool FitHeroB;
    public bool FitHeroC;

    public int MinHeroHitpoints;
    public int MaxHeroHitpoints;

    public int MinHeroAttackSpeedPercent;
    public int MaxHeroAttackSpeedPercent;

    public int MinHeroDamage;
    public int MaxHeroDamage;

    public int MinCriticalHitProbPercent;
    public int MaxCriticalHitProbPercent;

    public int MinAbility;
    public int MaxAbility;

    public string AffectUnit;

    public int MinHitpoints;
    public int MaxHitpoints;

    public int MinAttackSpeedPercent;
    public int MaxAttackSpeedPercent;

    public int MinDamage;
    public int MaxDamage;

    public string SpecialEffect;

    public int MinSpecialEffectLevel;
    public int MaxSpecialEffectLevel;

    public HeroItemModel() {}

}
