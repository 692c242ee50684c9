/*
 * Singleton unit state whose enter, execute and exit do nothing; onMessage handles no message and
 * returns false.
 */
using UnityEngine;

public class UnitNormalState:UnitState{
	private static UnitNormalState instance=new UnitNormalState();
	
	private UnitNormalState(){
	}
	
	public static UnitState Instance{
		get{
			return instance;
		}
	}
	
	public override void enter(Unit entity){
	}
	
	public override void execute(Unit entity,float dt){
	}
	
	public override void exit(Unit entity){
	}

	public override bool onMessage(Unit agent,Telegram msg){
		return false;
	}
}
