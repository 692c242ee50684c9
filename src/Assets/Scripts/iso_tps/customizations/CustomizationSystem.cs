/*
 * Routes an entity's customization events to named GenericSpriteRendererCtrl instances. The
 * constructor subscribes to five of the entity's events, and each handler looks up its controller
 * by the event's state string. Controllers must be registered under that name before a matching
 * event fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomizationSystem{
	private IDictionary<string,GenericSpriteRendererCtrl> genSpRenCtrlDic;

	/**
	* @param entity to handle its {@link Customization}
	*/
	public CustomizationSystem(BattleMapGameEntity entity){
		genSpRenCtrlDic=new Dictionary<string,GenericSpriteRendererCtrl>();
		addListener(entity);
	}

	public void addGenericSpriteRendererCtrl(string name, GenericSpriteRendererCtrl genSpRenCtrl){
		// Dictionary.Add throws if the name is already registered.
		genSpRenCtrlDic.Add(name,genSpRenCtrl);
	}

	private void addListener(BattleMapGameEntity entity){
		entity.OnCustomizationChanged+=handleOnCustomizationChanged;
		entity.OnCustomizationColorChanged+=handleOnCustomizationColorChanged;
		entity.OnCustomizationTintByColor+=handleOnCustomizationTintByColor;
		entity.OnCustomizationBlinkBy+=handleOnCustomizationBlinkBy;
		entity.OnRemoveAllActions+=handleOnRemoveAllActionsOfTarget;
	}

	private void handleOnCustomizationChanged(string stateStr,bool fadeIn){
		// Showing and hiding are instant, with 0 seconds passed.
		if(fadeIn)
			genSpRenCtrlDic[stateStr].fadeIn(0);
		else
			genSpRenCtrlDic[stateStr].fadeOut(0);
	}

	private void handleOnCustomizationColorChanged(string stateStr,Color color){
		// An unregistered name makes this indexer lookup throw KeyNotFoundException, as in the
		// other handlers except removal.
		genSpRenCtrlDic[stateStr].changeColor(color);
	}

	private void handleOnCustomizationTintByColor(string stateStr,float sec,Color startColor,Color endColor){
		genSpRenCtrlDic[stateStr].tintBy(sec,startColor,endColor);
	}

	private void handleOnCustomizationBlinkBy(string stateStr,float startDelay,float blinkTime,int nTimes,bool isVisible,float minAlpha,float maxAlpha){
		genSpRenCtrlDic[stateStr].blinkBy(startDelay,blinkTime,nTimes,isVisible,minAlpha,maxAlpha);
	}

	private void handleOnRemoveAllActionsOfTarget(string stateStr){
		GenericSpriteRendererCtrl gsrCtrl=null;
		// Unknown names are ignored here rather than throwing.
		if(genSpRenCtrlDic.TryGetValue(stateStr,out gsrCtrl))
			gsrCtrl.removeAllActions();
	}
}
