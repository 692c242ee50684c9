/*
 * A HUD counter for one resource that shows how much of it is still left to loot. The attack GUI
 * manager calls init, which reads the total reward and subscribes to the battle controller's
 * current and total resource events. Each event for this counter's resource updates a field and
 * redraws the text.
 */
using UnityEngine;

public class BattleResourceCounter : MonoBehaviour
{
	public EResource _resource;

	protected TMPro.TextMeshProUGUI _textAmount;

	protected int _curAmount;

	protected int _maxAmount;

    public void init(AttackManager attackManager)
	{
        TID userType = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType();
        int userLevel = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerLevel();
        BigMapNodeModel nodeModel = BigMapNodeModel.getByTID(userType, userLevel);
        // When hidden, init returns before finding the text or subscribing, so no handler and no
        // updateText call ever runs for this counter.
        if (!Singleton<GameInfo>.Instance.playingTutorial && nodeModel.isPVE() && nodeModel.CanCapture)
        {
            base.gameObject.SetActive(false);
            return;
        }
		this._textAmount = base.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();

        BattleController battleController = attackManager.getBattleController();
        battleController.OnCurResourceChanged += new CurResourceChanged(this.handleCurrentResourceChange);
        battleController.OnTotResourceChanged += new TotalResourceChanged(this.handleMaxResourceChange);
		this._maxAmount = battleController.getBattleInfo().getTotalResourceReward(this._resource);
        this.updateText();
	}

    private void handleCurrentResourceChange(EResource res, int amount)
    {
        // Events for other resources are ignored; the gold and food counters all listen to the
        // same controller events.
        if (res == this._resource)
        {
            this._curAmount = amount;
            this.updateText();
        }
    }

    private void handleMaxResourceChange(EResource res, int max)
    {
        if (res == this._resource)
        {
            this._maxAmount = max;
            this.updateText();
        }
    }

    /// <summary>
    /// Shows the remaining loot: with a maximum of 5000 and 1200 taken so far, it shows 3800.
    /// </summary>
    protected virtual void updateText()
    {
        this._textAmount.text = (this._maxAmount - this._curAmount).ToString();
	}

	/// <summary>
	/// Checks that the battle map and its attack manager still exist at teardown before
	/// unsubscribing.
	/// </summary>
	private void OnDestroy()
	{
		if (Singleton<BattleMap>.Instance != null && Singleton<BattleMap>.Instance.getAttackManager() != null)
		{
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnCurResourceChanged -= new CurResourceChanged(this.handleCurrentResourceChange);
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTotResourceChanged -= new TotalResourceChanged(this.handleMaxResourceChange);
		}
	}
}
