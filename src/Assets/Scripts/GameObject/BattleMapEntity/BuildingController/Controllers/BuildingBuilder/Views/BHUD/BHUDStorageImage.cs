/*
 * Shows the fill level of a storage or collector building as a sprite. Below half full it shows
 * nothing, from half full it shows the half sprite, and at or above the maximum it shows the full
 * sprite. The sprite is chosen again in init and on every OnAddCapacity event of the
 * BuildingResource, and it is swapped only when the level changes.
 */
using UnityEngine;

public class BHUDStorageImage : BHUD
{
	public enum TCapacity
	{
		EMPTY,
		HALF,
		FULL
	}

	private const float HALF_FACTOR = 0.5f;

	private SpriteRenderer _spriteRenderer;
	private TCapacity _capacity;
	private string _spriteBaseName;

	public override void init()
	{
		base.init();
		_spriteRenderer = GetComponent<SpriteRenderer>();

		BuildingResource br = (BuildingResource)_bmEntity;
		EResource res = br.getResource();
		// For EResource.GOLD a collector gives "gold_mine_"; checkCapacity appends the capacity
		// suffix, giving for example "gold_mine_half".
		string buildingKind = br.isBuildingCollector() ? (res == EResource.GOLD ? "mine" : "collector") : "storage";
		_spriteBaseName = res.ToString().ToLower() + "_" + buildingKind + "_";

		_capacity = TCapacity.EMPTY;
		_spriteRenderer.sprite = null;
		checkCapacity();
	}

	protected override void registerAllListeners()
	{
		BuildingResource br = (BuildingResource)_bmEntity;
		br.OnAddCapacity -= onAddCapacity;
		br.OnAddCapacity += onAddCapacity;
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (_bmEntity != null)
		{
			((BuildingResource)_bmEntity).OnAddCapacity -= onAddCapacity;
		}
	}

	private void onAddCapacity(int amount)
	{
		checkCapacity();
	}

	private void checkCapacity()
	{
		Collector collector = ((BuildingResource)_bmEntity).getCollector();
		TCapacity capacity = TCapacity.EMPTY;
		// A maximum of zero stays EMPTY and avoids dividing by zero. For example, 300 of 500 is
		// 0.6, which gives HALF, and 200 of 500 is 0.4, which gives EMPTY.
		if (collector.getMaxCapacity() > 0)
		{
			float factor = (float)collector.getAmount() / collector.getMaxCapacity();
			if (factor >= 1f) capacity = TCapacity.FULL;
			else if (factor >= HALF_FACTOR) capacity = TCapacity.HALF;
		}

		if (capacity != _capacity)
		{
			_capacity = capacity;
			_spriteRenderer.sprite = capacity == TCapacity.EMPTY ? null
				: SpriteCache.Instance.spriteFrameByName(_spriteBaseName + capacity.ToString().ToLower(), "FullAtlas/buildings_and_misc");
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		unRegisterAllListeners();
	}
}
