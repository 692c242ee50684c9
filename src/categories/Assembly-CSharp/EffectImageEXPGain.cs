/*
 * An experience-gain effect image whose lifetime follows a helper state machine instead of a
 * timer. init creates an inactive child sprite at the world position and hands it, with this
 * effect image, to a UHEXPGain machine. That machine is then registered with the
 * UserHelperManager.
 */
using UnityEngine;

public class EffectImageEXPGain : EffectImage
{

	private UserHelperStateMachine _stateMachine;
	private Transform _imageTransform;

	public EffectImageEXPGain ()
	{

	}

	public override bool init (BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect)
	{
		base.init (world, model, worldPos, secondsAlive, effect);
		_imageTransform = generateImage (worldPos);
		UHEXPGain uih = new UHEXPGain ();
		uih.setImage (_imageTransform);
		uih.setEffectImage (this);
		_stateMachine = uih;
		Singleton<UserHelperManager>.Instance.addStateMachines (_stateMachine);
		return true;
	}

	public override bool isFinish ()
	{
		// Finished when no machine exists or the machine reports it is finished.
		return _stateMachine == null || _stateMachine.isFinish ();
	}

	public override void finish (bool checkIfFinish = true)
	{
		base.finish (checkIfFinish);
	}
	
	
	private Transform generateImage (Vector2 worldPos)
	{
		GameObject graphic = new GameObject ("Graphic").gameObject;
		SpriteRenderer spriteRenderer = graphic.AddComponent<SpriteRenderer> ();
		graphic.transform.parent = this.transform;
		Sprite sprite = SpriteCache.Instance.getGUISprite ("gui_exp_icon");
		spriteRenderer.sprite = sprite;
		graphic.transform.position = worldPos;
		graphic.SetActive (false);
		return graphic.transform;
	}
}
