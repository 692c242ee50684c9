/*
 * Shows how much gold or food per hour a node yields once captured, and only on nodes that can be
 * captured.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResPerHour : MonoBehaviour
{
	public EResource _res;

	public TMPro.TextMeshProUGUI _text;

	private void Start()
	{
		BigMapNodeInfo lastVisitedNodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
        // Hidden for non-capturable PVE, for PVP and for tutorial battles; for any resource other
        // than gold or food, the count stays 0.
        if ((lastVisitedNodeInfo.model.isPVE() && lastVisitedNodeInfo.model.CanCapture == false) || lastVisitedNodeInfo.model.isPVP() || Singleton<GameInfo>.Instance.playingTutorial)
		{
			base.gameObject.SetActive(false);
			return;
		}
        int incAmount = 0;
		if(this._res == EResource.GOLD)
		{
			incAmount = lastVisitedNodeInfo.model.GoldCaptureH;
		}
		else if(this._res == EResource.FOOD)
		{
			incAmount = lastVisitedNodeInfo.model.FoodCaptureH;
		}

		this.setResPerHour(incAmount.ToString());
	}

	public void setResPerHour(string amount)
	{
		// The amount replaces the <count> token in the localized per-hour text.
		KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<count>", amount);
		amount = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BATTLE_RES_PER_HOUR, pair);
		this._text.text = amount;
	}
}
