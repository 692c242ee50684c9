/*
 * Shows an enter-battle popup at a given position and wires its button to the given node's
 * handler. Hiding turns off its images and parks it at (-10, -10).
 */
using UnityEngine;
using UnityEngine.UI;

public class PVEBigMapNodeEnterBattleGUI : MonoBehaviour {

    public PVEBigMapNodeEnterBattleGUI()
    { }

	public void showInfo(PVEBigMapNodeEnterBattle bigNodeEnterBattle, Vector2 pos) 
    {
		setVisible(true);
		Transform transform = this.transform;
		CSTransform.setPosition(transform, pos);
		initButtons(bigNodeEnterBattle);
  	}
	
	/// <summary>
	/// A new ButtonClickedEvent replaces onClick. A listener added by an earlier showInfo is
	/// therefore dropped rather than firing a second time.
	/// </summary>
	public void initButtons(PVEBigMapNodeEnterBattle bigNodeEnterBattle) {
		
		UnityEngine.UI.Button enterBattleBtn = Extensions.Search<UnityEngine.UI.Button>(transform, "EnterBattleBtn");
		UnityEngine.UI.Button.ButtonClickedEvent enterBattleBtn_buttonEvent =  new UnityEngine.UI.Button.ButtonClickedEvent();
		
		enterBattleBtn_buttonEvent.AddListener( bigNodeEnterBattle.onEnterBattleHandler );
		enterBattleBtn.onClick = enterBattleBtn_buttonEvent;
		
	}
	

	public void hide()
    {
	    setVisible(false);
		CSTransform.setPosition(transform, new Vector2(-10, -10));
	}
	
	private void setVisible(bool visible)
    {
		Image[] ImagesUI = gameObject.GetComponentsInChildren<Image>();
		if(ImagesUI != null){
			for(int i=0; i < ImagesUI.Length; i++)
			{
				ImagesUI[i].enabled = visible;
			}
		}
		
	}
}
