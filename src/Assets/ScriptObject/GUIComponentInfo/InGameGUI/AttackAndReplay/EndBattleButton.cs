/*
 * A two-step end battle button. A first click switches it to a green "Are You Sure?" state and
 * schedules a switch back with a 10.0 duration. A click while confirming cancels that switch back,
 * disables the button and, after 0.1, asks the attack GUI manager to end the battle.
 */
using UnityEngine;

public class EndBattleButton : MonoBehaviour
{
	private bool _confirmation;

	/// <summary>
	/// Id of the last scheduled planner, kept so the confirming click can cancel the pending switch
	/// back.
	/// </summary>
	private int _invokeId;

	public void click()
	{
		if (this._confirmation)
		{
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(this._invokeId);
            GetComponent<UnityEngine.UI.Button>().interactable = false;
			this._invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.10000000149011612, new InvokeTimeFinish(Singleton<AttackGUIManager>.Instance.clickInEndBattleHUD), 0.1f).id;
		}
		else
		{
			this.changeState();
			this._invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 10.0, new InvokeTimeFinish(this.changeState), 1f).id;
		}
	}

	/// <summary>
	/// Toggles between the red "End battle" look and the green confirmation look; it is also the
	/// callback of the 10.0 planner, which turns a pending confirmation back off.
	/// </summary>
	public void changeState()
	{
		if (this._confirmation)
		{
			this._confirmation = false;
            GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "End battle";
			string imgName = "gui_long_red_button";
			Sprite sprite = SpriteCache.Instance.getGUISprite(imgName);
            this.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
		}
		else
		{
			this._confirmation = true;
            GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "Are You Sure?";
			string imgName2 = "gui_long_green_button";
			Sprite sprite = SpriteCache.Instance.getGUISprite(imgName2);
            this.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
		}
	}
}
