/*
 * Applies fades, tints, colour changes and blinking to every SpriteRenderer in the public array,
 * either at once through CSSpriteRenderer helpers or as timed Cocos2D actions queued on each
 * renderer. blinkBy stores the tag of the sequence it starts, and timed fadeOut and fadeTo remove
 * actions with that tag before adding their own fade, then reset it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericSpriteRendererCtrl:MonoBehaviour{
	public SpriteRenderer[] spRenderers;
	private int blinkTag;

	public void remove(SpriteRenderer spRendered){
		// Copies into an array one shorter, and the offset shifts later entries down past the
		// first match; for [A,B,C] removing B, copy gets A, then C.
		int len=spRenderers.Length-1;
		SpriteRenderer[] copy=new SpriteRenderer[len];
		int offset=0;
		for(int j=0;j<len;j++){
			if(offset==0&&spRenderers[j]==spRendered)
				offset++;
			copy[j]=spRenderers[j+offset];
		}
		spRenderers=copy;
	}

	public void fadeIn(float sec){
		// A zero or negative duration skips the action manager and changes the renderers
		// immediately.
		if(sec<=0)
			for(int j=0;j<spRenderers.Length;j++){
				spRenderers[j].enabled=true;
				CSSpriteRenderer.setOpaque(spRenderers[j]);
			}
		else
			for(int j=0;j<spRenderers.Length;j++)
				Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeIn(sec),spRenderers[j],false);
	}

	public void fadeOut(float sec){
		if(sec<=0)
			for(int j=0;j<spRenderers.Length;j++){
				CSSpriteRenderer.setTransparent(spRenderers[j]);
				spRenderers[j].enabled=false;
			}
		else{
			for(int j=0;j<spRenderers.Length;j++){
				if(blinkTag>0)
					Cocos2D.CCActionManager.Instance.RemoveActionByTag(blinkTag,spRenderers[j]);
				Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeOut(sec),spRenderers[j],false);
			}
			// Resetting the tag means later fades do not remove actions by a tag that has already
			// been handled.
			if(blinkTag>0)
				blinkTag=-1;
		}
	}
	
	public void fadeTo(float sec,float opacity){
		if(sec<=0)
			for(int j=0;j<spRenderers.Length;j++){
				CSSpriteRenderer.setAlpha(spRenderers[j],opacity);
				// With no duration, only an opacity of exactly zero disables the renderer; other
				// values leave its enabled state as it was.
				if(opacity==0f)
					spRenderers[j].enabled=false;
			}
		else{
			for(int j=0;j<spRenderers.Length;j++){
				if(blinkTag>0)
					Cocos2D.CCActionManager.Instance.RemoveActionByTag(blinkTag,spRenderers[j]);
				// The renderer is enabled before a timed fade starts.
				if(opacity>=0f&&!spRenderers[j].enabled)
					spRenderers[j].enabled=true;
				Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeTo(sec,opacity),spRenderers[j],false);
			}
			if(blinkTag>0)
				blinkTag=-1;
		}
	}

	public void changeColor(Color color){
		for(int j=0;j<spRenderers.Length;j++)
			CSSpriteRenderer.setColor(spRenderers[j],color);
	}

	/**
	* Colorize in RGB.
	* <p>Unit: 0.0 to 1.0.
	*/
	public void tintBy(float duration,float deltaRed,float deltaGreen,float deltaBlue,float deltaAlpha){
		for(int j=0;j<spRenderers.Length;j++)
			Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCTintBy(duration,deltaRed,deltaGreen,deltaBlue,deltaAlpha),spRenderers[j],false);
	}
	
	/**
	* Colorize in RGB.
	* <p>Unit: 0.0 to 1.0.
	*/
	public void tintBy(float duration,Color startColor,float deltaRed,float deltaGreen,float deltaBlue,float deltaAlpha){
		for(int j=0;j<spRenderers.Length;j++){
			CSSpriteRenderer.setColor(spRenderers[j],startColor);
			Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCTintBy(duration,deltaRed,deltaGreen,deltaBlue,deltaAlpha),spRenderers[j],false);
		}
	}
	
	/**
	* Colorize in RGB.
	* <p>Unit: 0.0 to 1.0.
	*/
	public void tintBy(float duration,Color startColor,Color endColor){
		for(int j=0;j<spRenderers.Length;j++){
			CSSpriteRenderer.setColor(spRenderers[j],startColor);
			// Each delta is end minus start per channel; a start red of 0.2 and an end red of 0.8
			// give +0.6 over the duration.
			Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCTintBy(duration,endColor.r-startColor.r,endColor.g-startColor.g,endColor.b-startColor.b,endColor.a-startColor.a),spRenderers[j],false);
		}
	}

	public void blinkBy(float startDelay,float totalDuration,int nTimes,bool isVisible,float minAlpha,float maxAlpha){
		// Only the first renderer is checked; if it already has a running action, no blink starts.
		if(Cocos2D.CCActionManager.Instance.NumberOfRunningActionsInTarget(spRenderers[0])>0)
			return;
		List<Cocos2D.CCFiniteTimeAction>  actions=new List<Cocos2D.CCFiniteTimeAction> ();
		// Each single fade lasts totalDuration/nTimes, so 2 seconds with nTimes 4 gives 0.5-second
		// fades and four out-and-in cycles taking 4 seconds after the delay.
		float timeForEachState=totalDuration/nTimes;
		if(startDelay>0)
			actions.Add(new Cocos2D.CCDelayTime(startDelay));
		Cocos2D.CCSequence sequence=null;
		while(nTimes-->0){
			if(isVisible){
				actions.Add(new Cocos2D.CCFadeOut(timeForEachState));
				actions.Add(new Cocos2D.CCFadeIn(timeForEachState));
				sequence=new Cocos2D.CCSequence(new Cocos2D.CCFadeOut(timeForEachState),new Cocos2D.CCFadeIn(timeForEachState));
			}
			else{
				actions.Add(new Cocos2D.CCFadeIn(timeForEachState));
				actions.Add(new Cocos2D.CCFadeOut(timeForEachState));
			}
		}
		for(int i=0;i<spRenderers.Length;i++){
			// Any running actions are cleared before each renderer receives its own sequence built
			// from the shared list.
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(spRenderers[i]);
			sequence=new Cocos2D.CCSequence(actions.ToArray());
			Cocos2D.CCActionManager.Instance.AddAction(sequence,spRenderers[i],false);
		}
		// The stored tag comes from the last renderer's sequence.
		blinkTag=sequence.Tag;
	}
	
	public void removeAllActions(){
		for(int j=0;j<spRenderers.Length;j++)
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(spRenderers[j]);
	}
}
