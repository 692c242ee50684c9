/*
 * Puts a floating number above a resource building each time it reports a collection, while the
 * HUD object itself stays hidden. Each OnCollect amount becomes a FloatingElementInfo that is
 * handed to the battle map to display.
 */
using UnityEngine;

public class BHUDResourceCollectNumber : BHUD
{
	public override void init()
	{
		base.init();

        hide();
        setPositionInMiddleTop();
	}

	protected override void registerAllListeners() 
	{
		// The cast assumes the entity is a BuildingResource and throws InvalidCastException for
		// any other type.
		BuildingResource br = (BuildingResource)_bmEntity;
		br.OnCollect += handleCollect;
	}

	public void handleCollect(int amount)
	{
		var item = new FloatingElementInfo();

		item.text = amount.ToString();
		item.lifeTime = 1;

		item.posX = transform.position.x;
		item.posY = transform.position.y + 0.65f ;	// adjust if you fix resources collider size
		item.fontSize = 40;
		item.scale = 0.007f;

		// Food and gold get their own text colors; other resource types keep the element's default
		// color.
		var resType = _bmEntity.getCommonModel().getResourceProduced();
		if(resType == EResource.FOOD)
			item.color = new Color32(75, 0, 130, 255);
		else if(resType == EResource.GOLD)
			item.color = new Color32(255, 215, 0, 255);

		Singleton<BattleMap>.Instance.addFloatingElement(item);
	}
}
