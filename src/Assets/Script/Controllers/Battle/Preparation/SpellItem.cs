using UnityEngine;

/**
 * A spell the attacker can cast in the battle while the mana lasts.
 * It starts at zero units and goes below zero on every cast.
 */
public class SpellItem : AttackItem
{
    private SpellModel spellModel;

    public SpellItem(SpellModel spellModel)
    {
        this.spellModel = spellModel;
        startUnitsCount = 0;
        numUnits = 0;
    }

    public override ICommonModel getCommonModel()
    {
        return spellModel;
    }

    public override bool isMoreThanZero()
    {
        return attackItems.getCurrentMana() > 0;
    }

    public override bool canSpawn()
    {
        return attackItems.getCurrentMana() >= spellModel.ManaCost;
    }

    public override void spawn()
    {
        base.spawn();
        attackItems.addMana(-spellModel.ManaCost);
    }
}
