/*
 * One HUD slot for a chest type in the battle's treasure list. The attack GUI manager gives it a
 * zero-based slot index. init picks the chest at that position in the dictionary's key order,
 * shows its level, image and total count, then follows the controller's treasure events. A slot
 * with no matching chest hides itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleTreasureCounter : MonoBehaviour
{
	public TMPro.TextMeshProUGUI _amount;

	public UnityEngine.UI.Image _image;

	public TMPro.TextMeshProUGUI _levelAmount;

	private int _current;

    private BattleController _battleController;

    private ChestModel chestModel;

    public void init(AttackManager attackManager, int orderLvl)
    {
        this._battleController = attackManager.getBattleController();
        System.Collections.Generic.IDictionary<ChestModel, int> totalTreasures = this._battleController.getBattleInfo().getTotalTreasures();
        // Slot n needs at least n + 1 chest types; slot 2 with only two types hides the counter.
        if (totalTreasures.Count >= (orderLvl + 1))
        {
            int count = 0;
            foreach (ChestModel lChestModel in totalTreasures.Keys)
            {
                // The post-increment compares before counting: for orderLvl 1 the first key tests
                // 0 >= 1 and is skipped, and the second tests 1 >= 1 and is taken.
                if (count++ >= orderLvl)
                {
                    this.chestModel = lChestModel;
                    break;
                }
            }
            this._current = totalTreasures[chestModel];

            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", chestModel.Level.ToString());
            this._levelAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, pair);

            this._battleController.OnCurNumTreasuresChanged += new NumTreasuresChanged(this.handleCurrentTresauresChange);
            this._battleController.OnTotalNumTreasuresChanged += new NumTreasuresChanged(this.handleMaxTresauresChange);

            if (chestModel != null)
            {
                Sprite sprite = SpriteCache.Instance.getGUISprite(chestModel.InCardImage);
                this._image.sprite = sprite;
            }
            
            this.updateText();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Only events whose chest model compares equal to this slot's model change the shown count.
    /// </summary>
    public void handleCurrentTresauresChange(ChestModel chestModel, int currentTresaures)
    {
        if (this.chestModel == chestModel)
        {
            this._current = currentTresaures;
            this.updateText();
        }
    }

    /// <summary>
    /// A change of the total only redraws the text; the shown number stays the current count.
    /// </summary>
    public void handleMaxTresauresChange(ChestModel chestModel, int maxTresaures)
    {
        this.updateText();
    }

    public void updateText()
	{
		// Shown as X followed by the count, for example X3.
		this._amount.text = "X" + this._current.ToString();
	}

    private void OnDestroy()
    {
        if (Singleton<BattleMap>.Instance != null && Singleton<BattleMap>.Instance.getAttackManager() != null)
        {
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnCurNumTreasuresChanged -= new NumTreasuresChanged(this.handleCurrentTresauresChange);
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTotalNumTreasuresChanged -= new NumTreasuresChanged(this.handleMaxTresauresChange);
        }
	}
}
