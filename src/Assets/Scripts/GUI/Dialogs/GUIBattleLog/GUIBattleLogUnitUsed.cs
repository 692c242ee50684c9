/*
 * Fills a battle-log row from a model: sprite, a "LvL" level label, and an "X" count that stays
 * empty when the count is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBattleLogUnitUsed : MonoBehaviour
{
    public void init(ICommonModel model, int count)
    {
        transform.Find("UnitImage").GetComponent<Image>().sprite = model.getUISprite();
        transform.Find("Level").GetComponent<TextMeshProUGUI>().text = "LvL " + model.getLevel();

        TextMeshProUGUI amount = transform.Find("Amount").GetComponent<TextMeshProUGUI>();
        amount.text = count > 0 ? "X" + count : string.Empty;
    }
}
