/*
 * Fills the end dialog's loot list from the battle info: gold and food amounts with their per-star
 * bonus, then one counter for each chest type won. Used counters are moved into the UIList and
 * unused treasure slots are hidden. The list is then laid out and made 50 units taller.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndDialogLoot : MonoBehaviour
{
	private UIList _list;

	public void init()
	{
        this._list = base.transform.Find("List").GetComponent<UIList>();
	}

	public void updateData(BattleInfo battleInfo)
	{
		Transform transform = base.transform.Find("GoldCounter");
		int value;
		int value2;
		if (transform != null)
		{
			value = battleInfo.getCurResourceReward(EResource.GOLD);
			value2 = battleInfo.getCurExtraLootPerStarReward(EResource.GOLD);
			transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = value.ToString();
			// After the move under the list, later Find calls on this transform no longer reach
			// the counter, because Transform.Find with a plain name looks only at direct children.
			transform.transform.SetParent(this._list.transform);
			transform.Find("BonusText").GetComponent<TMPro.TextMeshProUGUI>().text = "+" + value2;
		}
		transform = base.transform.Find("FoodCounter");
		if (transform != null)
		{
			value = battleInfo.getCurResourceReward(EResource.FOOD);
			value2 = battleInfo.getCurExtraLootPerStarReward(EResource.FOOD);
			transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = value.ToString();
			transform.transform.SetParent(this._list.transform);
			transform.Find("BonusText").GetComponent<TMPro.TextMeshProUGUI>().text = "+" + value2;
		}
		Transform treasureCounter = null;
		int nTreasures = 1;
        var allTreasures = battleInfo.getCurTreasures();

		// Slot i matches the i-th treasure entry; a chest with a zero count still uses up its slot
		// number but is not moved into the list.
		int i = 1;
        foreach(KeyValuePair<ChestModel, int> kvp in allTreasures)
		{
			// Entries past the third look up TreasureCounter04 and higher; when no such child
			// exists they are skipped.
			treasureCounter = base.transform.Find("TreasureCounter0"+ i);
			if (treasureCounter != null)
			{
                nTreasures = kvp.Value;
                if (nTreasures > 0)
				{
                    Sprite sprite = SpriteCache.Instance.getGUISprite(kvp.Key.InCardImage);
                    treasureCounter.Find("Symbol").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
                    treasureCounter.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = "X" + nTreasures;
                    KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", kvp.Key.Level.ToString());
                    string text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, pair);
                    treasureCounter.Find("Level").GetComponent<TMPro.TextMeshProUGUI>().text = text;
                    treasureCounter.transform.SetParent(this._list.transform);
				}
			}
			i++;
		}
		// Hides the slots past the number of entries: with two entries slot 3 is hidden, and with
		// three or more none is.
		if (i <= 3)
		{
			for (; i <= 3; i++)
			{
				treasureCounter = base.transform.Find("TreasureCounter0" + i);
				if (treasureCounter != null)
				{
					treasureCounter.gameObject.SetActive(false);
				}
			}
		}
        // The current width is read before repositioning and passed to resize with 0 for the
        // height; the last line then adds 50 to the height.
        float width = this._list.GetComponent<RectTransform>().sizeDelta.x;
        _list.Reposition(false);
        _list.resize(width, 0);
		this._list.GetComponent<RectTransform>().sizeDelta += Vector2.up * 50f;
	}

    private ChestModel getChestModel(int pos, ICollection<ChestModel> chestModels)
	{
		int indx = 0;
		foreach (ChestModel current in chestModels)
		{
			if (indx++ >= pos)
			{
				return current;
			}
		}
		return null;
	}
}
