/*
 * Singleton state that turns on the unit's "selection" customization on enter and turns it off on
 * exit. Every hook casts the entity to Unit, so only Units may use this state, and onMessage
 * handles no message.
 */
using UnityEngine;

public class UnitSelectedState:State{
	private static UnitSelectedState instance=new UnitSelectedState();
	
	private UnitSelectedState(){
	}
	
	public static State Instance{
		get{
			return instance;
		}
	}

	public override void enter(BaseGameEntity entity){
		Unit unit=(Unit)entity;
		unit.setCustomization("selection",true);
	}

	public override void execute(BaseGameEntity entity,float dt){
	}

	public override void exit(BaseGameEntity entity){
		Unit unit=(Unit)entity;
		unit.setCustomization("selection",false);
	}
	
	public override bool onMessage(BaseGameEntity agent,Telegram msg){
		return false;
	}
}
