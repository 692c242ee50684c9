/*
 * Fires the owning unit's attack, ignoring shots before the weapon is ready: it plays the attack
 * animation and effect, then either applies damage at once through a hit message or launches a
 * projectile carrying it, and restarts the cooldown.
 */
using UnityEngine;

public class UnitWeapon : Weapon
{
	private Unit _unit;

	/// <summary>
	/// The time between shots is the inverse of attack speed: a speed of 2 gives 0.5, and zero or
	/// negative speed falls back to 1.
	/// </summary>
	public UnitWeapon(Unit owner)
		: base(owner, owner.unitModel.Damage, owner.unitModel.AttackSpeed > 0 ? 1f / owner.unitModel.AttackSpeed : 1f)
	{
		_unit = owner;
	}

	public override void shootAt(BattleMapGameEntity target)
	{
		if (!isReadyForNextShot())
		{
			return;
		}

		UnitModel model = _unit.unitModel;
		Vector2 pos = _unit.getCenter();
		Vector2 targetPos = target.getCenter();
		_unit.playAttack(targetPos);
		_unit.battleMap.addEffectAndPlay(model.AttackEffect, 0, pos.x, pos.y);

		int damageDone = damageAgainst(target);
		if (string.IsNullOrEmpty(model.Projectile))
		{
			_unit.battleMap.addEffectAndPlay(model.HitEffect, 0, targetPos.x, targetPos.y);
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, _unit.getID(), target.getID(), MessageType.Msg_TakeHitPoints, damageDone);
		}
		else
		{
			_unit.battleMap.addProjectile(model.Projectile, _unit, damageDone, model.DamageRadius, targetPos, false, false);
		}

		updateTimeWeaponIsNextAvailable();
	}

	private int damageAgainst(BattleMapGameEntity target)
	{
		Building building = target as Building;
		if (building != null && _unit.unitModel.isPreferedTarget(building.buildingModel.BuildingClass))
		{
			return damage * _unit.unitModel.PreferedTargetDamageMod;
		}
		return damage;
	}
}
