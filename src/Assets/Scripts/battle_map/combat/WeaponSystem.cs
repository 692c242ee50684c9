/*
 * Fires the current weapon at the targeting system's target when that target is alive, attackable
 * according to sensor memory, and has been visible for at least reactionTime seconds.
 */
using UnityEngine;

public class WeaponSystem
{
	protected BattleMapGameEntity owner;
	protected Weapon currentWeapon;
	// seconds the target must have been seen before the first shot
	protected double reactionTime;
	protected double aimAccuracy;
	protected double aimPersistance;

	public WeaponSystem(BattleMapGameEntity owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon weapon)
	{
		this.owner = owner;
		this.reactionTime = reactionTime;
		this.aimAccuracy = aimAccuracy;
		this.aimPersistance = aimPersistance;
		currentWeapon = weapon;
	}

	public virtual void takeAimAndShoot()
	{
		TargetingSystem targSys = owner.getTargetSys();
		BattleMapGameEntity target = targSys.getTarget();
		if (target == null || !target.isAlive())
		{
			return;
		}
		// With a reactionTime of 0.5, a target first seen 0.3 s ago is not shot at on this call
		// but can be on a later one.
		if (targSys.isTargetAttackable() && targSys.getTimeTargetHasBeenVisible() >= reactionTime)
		{
			currentWeapon.shootAt(target);
		}
	}

	public virtual void render()
	{
	}
}
