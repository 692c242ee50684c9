/*
 * Fills one list element for a unit TID and level by looking up the unit model, showing its icon
 * from the sprite cache and writing the level as "LvL 4" and the amount as "X12".
 */
using UnityEngine;
using UnityEngine.UI;
public class EndDialogTroopLostElement : MonoBehaviour {

	public void updateData (TID unitTid, int level, int amount) {
		UnitModel unitModel = BaseModel<UnitModel>.getByTID(unitTid, level);
		
		var sprite = SpriteCache.Instance.getGUISprite(unitModel.IconExportName);
		transform.Find("UnitImage").GetComponent<Image>().sprite = sprite;
		transform.Find("Level").GetComponent<TMPro.TextMeshProUGUI>().text ="LvL "+ level;
		transform.Find("Amount").GetComponent<TMPro.TextMeshProUGUI>().text ="X"+amount;

	}
}
