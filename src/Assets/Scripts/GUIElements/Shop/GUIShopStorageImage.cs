/*
 * Shows the full-capacity sprite for a resource storage or collector and places it at a fixed
 * local offset chosen by kind and resource.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIShopStorageImage : MonoBehaviour
{
	public void hide()
	{
		GetComponent<Image>().enabled = false;
	}

	public void updateImage(EResource res, bool isCollector)
	{
		GetComponent<Image>().enabled = true;

		// Names join resource, kind and capacity with underscores, e.g. FOOD as a collector gives
		// food_collector_full; a gold collector uses mine instead of collector.
		string spriteName = res.ToString().ToLower();
		string buildingKind = isCollector ? (res == EResource.GOLD ? "mine" : "collector") : "storage";
		spriteName = spriteName + "_" + buildingKind;
		spriteName = spriteName + "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();

		Sprite sprite = SpriteCache.Instance.spriteFrameByName(spriteName, "FullAtlas/buildings_and_misc");
		GetComponent<Image>().sprite = sprite;

		Vector3 position = Vector3.zero;
		if (!isCollector)
		{
			position = new Vector3(0f, 17.5f, 0f);
		}
		else if (res == EResource.FOOD)
		{
			position = new Vector3(-62f, -51.1f, 0f);
		}
		else
		{
			position = new Vector3(-62f, -46f, 0f);
		}
		transform.localPosition = position;
	}
}
