/*
 * Base weapon with a cooldown: isReadyForNextShot compares battle time with timeNextAvailable,
 * which updateTimeWeaponIsNextAvailable sets to now plus timeBetweenShots. It starts at 0, so a
 * new weapon is ready at once; at 12.0 s with 1.5 s between shots it is ready again at 13.5 s.
 */
using UnityEngine;

public abstract class Weapon
{
	protected BattleMapGameEntity owner;
	protected int damage;
	protected float timeBetweenShots;
	protected double timeNextAvailable;

	public Weapon(BattleMapGameEntity owner, int damage, float timeBetweenShots)
	{
		this.owner = owner;
		this.damage = damage;
		this.timeBetweenShots = timeBetweenShots;
		timeNextAvailable = 0;
	}

	public bool isReadyForNextShot()
	{
		return SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec() >= timeNextAvailable;
	}

	protected void updateTimeWeaponIsNextAvailable()
	{
		timeNextAvailable = SingletonEntity<GlobalTimePlanner>.Instance.battleNowSec() + timeBetweenShots;
	}

	public abstract void shootAt(BattleMapGameEntity target);
}
