using UnityEngine;

/**
 * Something the attacker deploys in a battle: a squad of units or a spell.
 * numUnits starts at startUnitsCount and goes down on every spawn.
 */
public abstract class AttackItem
{
    protected AttackItems attackItems;
    protected int startUnitsCount;
    protected int numUnits;

    public void setAttackItems(AttackItems attackItems)
    {
        this.attackItems = attackItems;
    }

    public abstract ICommonModel getCommonModel();

    public TID getTID()
    {
        return getCommonModel().getTID();
    }

    public int getLevel()
    {
        return getCommonModel().getLevel();
    }

    public int getStartUnitsCount()
    {
        return startUnitsCount;
    }

    public int getNumUnits()
    {
        return numUnits;
    }

    /**
     * There is something left to deploy
     */
    public abstract bool isMoreThanZero();

    /**
     * The item can be deployed now
     */
    public abstract bool canSpawn();

    /**
     * The item was deployed once
     */
    public virtual void spawn()
    {
        numUnits--;
    }
}
