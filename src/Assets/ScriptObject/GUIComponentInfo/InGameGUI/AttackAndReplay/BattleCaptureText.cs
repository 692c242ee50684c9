/*
 * Sets a loot caption by side: the attacker copy says stolen loot and the other says available
 * loot. On capturable PVE nodes or in the tutorial, the text becomes the if-conquered wording and
 * the attacker copy hides itself.
 */
using UnityEngine;

public class BattleCaptureText : MonoBehaviour
{
	public TMPro.TextMeshProUGUI _text;

	public bool attacker;

    private void Start()
	{
        TID textTID = TID.TID_NONE;
        if(this.attacker)
        {
            textTID = TID.TID_REPLAY_SCENE_STOLEN_LOOT;
        }
		else 
        {
            textTID = TID.TID_REPLAY_SCENE_AVAILABLE_LOOT;
        }

        BigMapNodeInfo bigMapNodeInfo = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
        if ((bigMapNodeInfo.model.isPVE() && bigMapNodeInfo.model.CanCapture) || Singleton<GameInfo>.Instance.playingTutorial)
		{
			textTID = TID.TID_TEXT_BATTLE_RES_IF_CONQUER;
			if (this.attacker)
			{
				base.gameObject.SetActive(false);
				return;
			}
        }
		string text = TextModel.findByNameAndReplaceLbs(textTID);
		this._text.text = text;
	}
}
