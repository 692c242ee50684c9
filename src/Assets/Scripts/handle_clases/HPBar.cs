/*
 * Hit-point bar that scales its fill transform to a percentage and hides or shows three images.
 * Showing is delegated to an HPBarBehaviour, which must be set through setHpBarBehavior before
 * show is called. Each image index has a prebuilt delay-then-fade sequence that the behaviour may
 * run on that image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPBar:MonoBehaviour{
	public const int DELAY_FADE_OUT=1;
	public const int FADE_OUT_SEC=2;
	public UnityEngine.Transform hitPointsTrans;
	private float maxHitPoints;
	private HPBarBehaviour hpbarBehavior;
	public Image[] images=new Image[3];
	public Cocos2D.CCSequence[] actionSequences=new Cocos2D.CCSequence[3];
	
	void Awake(){
		createActions();
		// Turns off Update calls; the bar changes only through method calls.
		enabled=false;
		useGUILayout=false;
		init();
	}

	public void init(){
		hide();
	}

	private void initSpriteRenderers(){
	}

	private void createActions(){
		for(int i=0;i<actionSequences.Length;i++)
			actionSequences[i]=new Cocos2D.CCSequence(new Cocos2D.CCDelayTime(DELAY_FADE_OUT),new Cocos2D.CCFadeOut(FADE_OUT_SEC));
	}

	public void setValue(int value){
		if(value<0)
			value=0;
		// value is a percentage: 50 gives an x scale of 0.5. Negatives clamp to 0, but values
		// above 100 are not clamped.
		hitPointsTrans.localScale=new UnityEngine.Vector3(value/100.0f,hitPointsTrans.localScale.y,1);
	}

	public void reset(){
		setValue(100);
	}

	public void setHpBarBehavior(HPBarBehaviour behaviour){
		hpbarBehavior=behaviour;
	}

	public void show(){
		hpbarBehavior.show(this);
	}

	/**
	* All the images are deactivated.
	*/
	public void hide(){
		for(int i=0;i<images.Length;i++)
			images[i].enabled=false;
	}

	public void removeAllActions(){
		for(int i=0;i<images.Length;i++){
			images[i].enabled=false;
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(images[i]);
		}
	}
}
