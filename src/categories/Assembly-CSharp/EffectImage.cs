/*
 * Places a visual effect as a battle map entity at a world position and tracks its lifetime in
 * real time. init registers it with a new ID in the given BattleMap and sets its cell from the
 * fine battle grid. isFinish turns true once secondsAlive real seconds have passed since init.
 */
using UnityEngine;
using System.Collections;
using Cocos2D;

public class EffectImage : BattleMapGameEntity
{
	public Effect _effect;
	public EffectModel _model;
	float _debugSecondsAlive;
	float _debugTimeStamp;

	public EffectImage ()
	{

	}

	public virtual bool init (BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect = null)
	{
		init (AdminID.getNextValidID (), world);
		setPos (worldPos);
		updateCenter ();
		updateCellFromPos (Constants.BATTLE_MAP_GRID_SPACE);

		_effect = effect;
		_debugTimeStamp = Time.realtimeSinceStartup;
		_debugSecondsAlive = secondsAlive;
		return true;
	}
	

	public void playImage (float time = 0)
	{
		// With zero, no timer destroys the object; otherwise WaitForSeconds counts scaled game
		// time.
		if (time != 0) {
			StartCoroutine (waitAndDestroy (time));
		}
	}

	IEnumerator waitAndDestroy (float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		Destroy (gameObject);
	}

	public void addBlinkBehavior (float secondsAlive)
	{
		GenericSpriteRendererCtrl sRenderer = myTransform.Search<GenericSpriteRendererCtrl> ("Range");
		customizationSys.addGenericSpriteRendererCtrl ("range", sRenderer);
		// The blink length is the distance of secondsAlive from 3 seconds: 10 gives 7, and 1 gives
		// 2.
		float remaingnSecondsAlive = secondsAlive - 3f;
		remaingnSecondsAlive = remaingnSecondsAlive < 0 ? -remaingnSecondsAlive : remaingnSecondsAlive;
		int blinkCount = 6;
		setCustommizationBlinkBy ("range", remaingnSecondsAlive, 3f, blinkCount);
	}



	void OnDestroy ()
	{
		removeAllActionsOfTarget ("range");
	}
	
	public virtual void finish (bool checkIfFinish = true)
	{
		if (checkIfFinish && _effect != null) {
			_effect.checkIfFinish ();
		}
	}

	public virtual bool isFinish ()
	{
		if (_debugTimeStamp >= 0) {
			return (Time.realtimeSinceStartup - _debugTimeStamp >= _debugSecondsAlive);
		}
		return false;
	}


	public override void destroy ()
	{
		base.destroy ();
		Destroy (this.gameObject);
	}
}
