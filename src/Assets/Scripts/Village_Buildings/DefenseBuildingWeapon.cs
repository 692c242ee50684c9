/*
 * Weapon for a defense building. When the cooldown allows, it plays the building's attack effect
 * at its center, launches the model's projectile at a predicted aim point and restarts the
 * cooldown. The projectile speed is looked up once in the constructor.
 */
using UnityEngine;

public class DefenseBuildingWeapon : Weapon
{
	private DefenseBuilding _defense;
	private bool _showDamageFloatingNumber;
	private float _projectileSpeed;

	public DefenseBuildingWeapon(DefenseBuilding owner, int damage, float timeBetweenShots, bool showDamageFloatingNumber)
		: base(owner, damage, timeBetweenShots)
	{
		_defense = owner;
		_showDamageFloatingNumber = showDamageFloatingNumber;
		ProjectileModel projModel = BaseModel<ProjectileModel>.findByProperty("Name", owner.buildingModel.Projectile);
		// A missing projectile model gives speed 0, which turns off lead prediction.
		_projectileSpeed = projModel != null ? projModel.Speed : 0;
	}

	public override void shootAt(BattleMapGameEntity target)
	{
		if (!isReadyForNextShot())
		{
			return;
		}

		BuildingModel model = _defense.buildingModel;
		Vector2 shooterPos = _defense.getCenter();
		Vector2 aimPos = predictFuturePositionOfTarget(shooterPos, target);

		_defense.battleMap.addEffectAndPlay(model.AttackEffect, 0, shooterPos.x, shooterPos.y);
		_defense.battleMap.addProjectile(model.Projectile, _defense, damage, model.DamageRadius, aimPos, _showDamageFloatingNumber, false);

		updateTimeWeaponIsNextAvailable();
	}

	private Vector2 predictFuturePositionOfTarget(Vector2 shooterPos, BattleMapGameEntity target)
	{
		Vector2 targetPos = target.getCenter();
		Unit unit = target as Unit;
		// Only units are led; any other target, or a zero speed, is aimed at its current center.
		if (unit == null || _projectileSpeed <= 0)
		{
			return targetPos;
		}
		// Leads by the time the projectile needs to cover the current distance. Example: a target
		// 6 away with speed 12 gives 0.5 s, and a velocity of (2,0) moves the aim 1 unit ahead.
		float lookAheadTime = (targetPos - shooterPos).magnitude / _projectileSpeed;
		return targetPos + unit.getVelocity() * lookAheadTime;
	}
}
