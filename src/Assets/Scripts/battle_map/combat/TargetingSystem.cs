/*
 * Holds one current target for an owner entity; subclasses pick it in update(), for example with
 * closestAttackableOpponent, which scans the owner's sensor memory. Whether the target is
 * attackable and how long it has been visible are read from that memory each time rather than
 * stored here, so they follow the last vision update.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TargetingSystem
{
	protected BattleMapGameEntity owner;
	protected BattleMapGameEntity currentTarget;

	public TargetingSystem(BattleMapGameEntity owner)
	{
		this.owner = owner;
	}

	public abstract void update();

	public BattleMapGameEntity getTarget()
	{
		return currentTarget;
	}

	public bool isTargetAttackable()
	{
		return currentTarget != null && owner.getSensorMem().isEntityAttacable(currentTarget);
	}

	public double getTimeTargetHasBeenVisible()
	{
		return owner.getSensorMem().getTimeEntityHasBeenVisible(currentTarget);
	}

	public void setTarget(BattleMapGameEntity target, bool notifyTarget)
	{
		currentTarget = target;
		// With notify set, the target gets Msg_IAttackYou with no delay and the owner as extra
		// info; a null target is stored without a message.
		if (notifyTarget && target != null)
		{
			Singleton<MessageDispatcher>.Instance.DispatchMsg(0, owner.getID(), target.getID(), MessageType.Msg_IAttackYou, owner);
		}
	}

	public void clearTarget()
	{
		currentTarget = null;
	}

	/// <summary>
	/// Picks the sensed, alive, attackable opponent nearest by squared distance between centre
	/// cells, or null if there is none.
	/// </summary>
	protected BattleMapGameEntity closestAttackableOpponent()
	{
		SensorMemory memory = owner.getSensorMem();
		IList<BattleMapGameEntity> sensed = memory.getListOfRecentlySensedOpponents();
		Point ownerCell = owner.getCenterCell();
		BattleMapGameEntity closest = null;
		int closestDistSq = int.MaxValue;
		for (int i = 0; i < sensed.Count; i++)
		{
			BattleMapGameEntity entity = sensed[i];
			if (!entity.isAlive() || !memory.isEntityAttacable(entity))
			{
				continue;
			}
			int distSq = ownerCell.distSq(entity.getCenterCell());
			// Ties on distance go to the lower ID, so the same set of opponents always yields the
			// same choice regardless of list order.
			if (distSq < closestDistSq || (distSq == closestDistSq && entity.getID() < closest.getID()))
			{
				closest = entity;
				closestDistSq = distSq;
			}
		}
		return closest;
	}

	public void finalize()
	{
		currentTarget = null;
	}
}
