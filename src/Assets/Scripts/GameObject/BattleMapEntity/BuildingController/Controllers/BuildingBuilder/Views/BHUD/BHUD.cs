using UnityEngine;

/// <summary>
/// A piece of the HUD of a battle map entity (signal, bar, text...): bound to its entity, it listens to it and shows
/// or hides itself over the entity.
/// </summary>
public class BHUD : MonoBehaviour
{
	protected BattleMapGameEntity _bmEntity;
	[SerializeField] protected float _offsetYPosition;
	[SerializeField] protected float _timeShowAndHide = 0.2f;

	public virtual void init()
	{
	}

	/// <summary>
	/// Binds the HUD to the entity, sets it up and starts listening to it.
	/// </summary>
	public void setBuildingAndRegisterListeners(BattleMapGameEntity entity)
	{
		_bmEntity = entity;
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

	/// <summary>
	/// Seconds the HUD takes to show or to hide.
	/// </summary>
	public float getTimeShowAndHide()
	{
		return _timeShowAndHide;
	}

	/// <summary>
	/// Over the middle of the top of the entity, raised by the offset.
	/// </summary>
	public virtual void setPositionInMiddleTop()
	{
		Point totalSize = _bmEntity.getCommonModel().getTotalSize();

		transform.position = totalSize.y * 0.5f * Vector3.up * 0.16375f * 0.5f
		                     + Vector3.up * _offsetYPosition;

		Vector2 center = _bmEntity.getCenter();
		CSTransform.setPosition(transform, center.x, center.y + transform.position.y);
	}

	public virtual void show()
	{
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
