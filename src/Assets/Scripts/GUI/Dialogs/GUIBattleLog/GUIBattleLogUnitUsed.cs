using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A unit or spell used in a battle of the battle log: its icon, its level and how many were spawned (none written
/// for a spell).
/// </summary>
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
