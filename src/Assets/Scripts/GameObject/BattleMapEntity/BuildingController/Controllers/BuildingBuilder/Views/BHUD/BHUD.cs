/*
 * Base for the overlays drawn above a map entity. setBuildingAndRegisterListeners binds the
 * entity, then calls init, then registerAllListeners, so subclasses can rely on _bmEntity in both.
 * It also places the overlay above the entity's centre and toggles the GameObject's active state.
 */
using UnityEngine;

public class BHUD : MonoBehaviour
{
	protected BattleMapGameEntity _bmEntity;
	[SerializeField] protected float _offsetYPosition;
	[SerializeField] protected float _timeShowAndHide = 0.2f;

	public virtual void init()
	{
	}

	public void setBuildingAndRegisterListeners(BattleMapGameEntity entity)
	{
		_bmEntity = entity;
		// init runs again on every call, so subclasses that must set up only once guard it
		// themselves.
		init();
		registerAllListeners();
	}

	protected virtual void registerAllListeners()
	{
	}

	public virtual void unRegisterAllListeners()
	{
	}

	public void setOffsetYPosition(float offsetYPosition)
	{
		_offsetYPosition = offsetYPosition;
	}

	public float getTimeShowAndHide()
	{
		return _timeShowAndHide;
	}

	public virtual void setPositionInMiddleTop()
	{
		Point totalSize = _bmEntity.getCommonModel().getTotalSize();

		// transform.position is used here only to hold the height. For example, totalSize.y = 4
		// with an offset of 0.2 gives 4 × 0.5 × 0.16375 × 0.5 + 0.2 = 0.36375.
		transform.position = totalSize.y * 0.5f * Vector3.up * 0.16375f * 0.5f
		                     + Vector3.up * _offsetYPosition;

		Vector2 center = _bmEntity.getCenter();
		// The final position is the entity centre with that height added to y.
		CSTransform.setPosition(transform, center.x, center.y + transform.position.y);
	}

	public virtual void show()
	{
		// The activeSelf checks skip redundant SetActive calls.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}

	public virtual void hide()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual bool isVisible()
	{
		return gameObject.activeSelf;
	}

	protected virtual void OnDestroy()
	{
	}
}
