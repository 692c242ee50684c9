/*
 * Shows an HP bar by enabling each image at full alpha and running its delay-then-fade sequence,
 * so the bar fades away again after every show.
 */
using UnityEngine;

public class GeneralHpBarBehaviour:HPBarBehaviour{
	public void show(HPBar hpbar){
		for(int i=0;i<hpbar.images.Length;i++){
			hpbar.images[i].enabled=true;
			Color c=hpbar.images[i].color;
			c.a=1;
			hpbar.images[i].color=c;
			// Running actions are removed first so that a repeated show restarts the fade rather
			// than stacking it.
			if(Cocos2D.CCActionManager.Instance.NumberOfRunningActionsInTarget(hpbar.images[i])>0){
				Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(hpbar.images[i]);
				Cocos2D.CCActionManager.Instance.AddAction(hpbar.actionSequences[i],hpbar.images[i],false);
			}
			else
				Cocos2D.CCActionManager.Instance.AddAction(hpbar.actionSequences[i],hpbar.images[i],false);
		}
	}
}
