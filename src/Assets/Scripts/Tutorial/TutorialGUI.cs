/*
 * Shows and hides a tutorial UI element with an alpha fade, and can pulse its scale or mirror it.
 * show records the wanted visibility and either runs showDelayed now or schedules it on
 * GlobalTimePlanner. showDelayed starts a CCFadeTo toward the stored alpha or to zero; a fade-out
 * also schedules hideDelayed to deactivate the object once the fade ends. Alpha is read and
 * written on the first of Graphic, SpriteRenderer or CanvasGroup found. show, flip and
 * startAnimation run init lazily to capture that alpha and the starting scale.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUI : MonoBehaviour
{
	public float _animationTime = 0.3f;
	public float _pressScale = 0.8f;

	/// <summary>
	/// Whichever of Graphic, SpriteRenderer or CanvasGroup init found first. When none exists it
	/// stays null: getAlpha then returns 1 and setAlpha does nothing.
	/// </summary>
	private Component _colorHolder;
	/// <summary>
	/// Alpha captured at init. It is the fade-in target, and it is restored after hiding so a later
	/// show fades back to it.
	/// </summary>
	private float _alpha = 1.0f;
	private Vector3 _originalScale;
	private bool _initialized;

	private bool _visible;
	private bool _force;
	/// <summary>
	/// Planner ids for a pending delayed show and a pending hide, -1 until one is scheduled. Both
	/// are unregistered on every show call and on destroy.
	/// </summary>
	private int _invokeId = -1;
	private int _hideId = -1;
	private CCAction _fade;
	private CCAction _animation;

	public virtual void init()
	{
		_colorHolder = GetComponent<Graphic>();
		if (_colorHolder == null)
		{
			_colorHolder = GetComponent<SpriteRenderer>();
		}
		if (_colorHolder == null)
		{
			_colorHolder = GetComponent<CanvasGroup>();
		}
		_alpha = getAlpha();
		_originalScale = transform.localScale;
		_visible = gameObject.activeSelf;
		_initialized = true;
	}

	/// <summary>
	/// The newest call wins: both pending timers are cancelled before anything is scheduled. A
	/// delay of zero or less runs at once.
	/// </summary>
	public void show(bool show, float delay = 0, bool force = false)
	{
		if (!_initialized)
		{
			init();
		}

		_visible = show;
		_force = force;

		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
		SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideId);
		if (delay > 0)
		{
			_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(new Battle(showDelayed)), delay).id;
		}
		else
		{
			showDelayed();
		}
	}

	private void showDelayed()
	{
		// Cancels any fade still running, so two fades never fight over the alpha.
		if (_fade != null)
		{
			CCActionManager.Instance.RemoveAction(_fade);
			_fade = null;
		}

		if (_visible)
		{
			// An inactive object is set to alpha 0 before it is activated, so it fades in from
			// transparent instead of appearing at full alpha.
			if (!gameObject.activeSelf)
			{
				setAlpha(0);
				gameObject.SetActive(true);
			}

			if (_force || _animationTime <= 0)
			{
				setAlpha(_alpha);
			}
			else
			{
				_fade = new CCFadeTo(_animationTime, _alpha);
				CCActionManager.Instance.AddAction(_fade, transform);
			}
		}
		else
		{
			// An object that is already inactive is hidden directly, with no fade and no scheduled
			// hide.
			if (_force || _animationTime <= 0 || !gameObject.activeSelf)
			{
				hideDelayed();
			}
			else
			{
				_fade = new CCFadeTo(_animationTime, 0);
				CCActionManager.Instance.AddAction(_fade, transform);
				_hideId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationTime, new InvokeTimeFinish(new Battle(hideDelayed)), _animationTime).id;
			}
		}
	}

	private void hideDelayed()
	{
		// A show may arrive during the fade-out. In that case the object must stay active, so the
		// hide is abandoned.
		if (_visible)
		{
			return;
		}

		// Stops the scale pulse and restores the scale, so the hidden object is not left
		// mid-pulse.
		if (_animation != null)
		{
			CCActionManager.Instance.RemoveAction(_animation);
			_animation = null;
			transform.localScale = _originalScale;
		}
		gameObject.SetActive(false);
		// Restores the stored alpha after deactivating, so the object is not left transparent.
		// showDelayed sets alpha to 0 itself when it reactivates.
		setAlpha(_alpha);
	}

	public bool isVisible()
	{
		return _visible;
	}

	public float getAnimationTime()
	{
		return _animationTime;
	}

	public void setAnimationTime(float animationTime)
	{
		_animationTime = animationTime;
	}

	public void setText(string text)
	{
		GetComponentInChildren<TextMeshProUGUI>(true).text = text;
	}

	public virtual void setPosition(Vector3 position)
	{
		transform.position = position;
	}

	/// <summary>
	/// Mirrors relative to the original scale, not the current one, so repeated calls still give a
	/// single flip. Example: original x of 1 gives -1 on every call, and 1 when original is true.
	/// </summary>
	public void flip(bool original = false)
	{
		if (!_initialized)
		{
			init();
		}

		Vector3 scale = _originalScale;
		if (!original)
		{
			scale.x = -scale.x;
		}
		transform.localScale = scale;
	}

	public void startAnimation()
	{
		if (!_initialized)
		{
			init();
		}

		if (_animation != null)
		{
			CCActionManager.Instance.RemoveAction(_animation);
		}
		transform.localScale = _originalScale;

		// Each half of the pulse lasts at least 0.1 s, even when _animationTime is zero or
		// negative. Example: with the defaults 0.3 and 0.8, the object shrinks to 0.8 times its
		// size over 0.3 s, grows back over 0.3 s, and repeats.
		float time = Mathf.Max(_animationTime, 0.1f);
		_animation = new CCRepeatForever(new CCSequence(new CCScaleTo(time, _originalScale.x * _pressScale, _originalScale.y * _pressScale),
		                                                new CCScaleTo(time, _originalScale.x, _originalScale.y)));
		CCActionManager.Instance.AddAction(_animation, transform);
	}

	private float getAlpha()
	{
		Graphic graphic = _colorHolder as Graphic;
		if (graphic != null)
		{
			return graphic.color.a;
		}
		SpriteRenderer sprite = _colorHolder as SpriteRenderer;
		if (sprite != null)
		{
			return sprite.color.a;
		}
		CanvasGroup group = _colorHolder as CanvasGroup;
		if (group != null)
		{
			return group.alpha;
		}
		return 1.0f;
	}

	private void setAlpha(float alpha)
	{
		Graphic graphic = _colorHolder as Graphic;
		if (graphic != null)
		{
			Color color = graphic.color;
			color.a = alpha;
			graphic.color = color;
			return;
		}
		SpriteRenderer sprite = _colorHolder as SpriteRenderer;
		if (sprite != null)
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
			return;
		}
		CanvasGroup group = _colorHolder as CanvasGroup;
		if (group != null)
		{
			group.alpha = alpha;
		}
	}

	protected virtual void OnDestroy()
	{
		// Skips unregistering if the planner singleton is already gone during teardown.
		if (SingletonEntity<GlobalTimePlanner>.Instance != null)
		{
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideId);
		}
	}
}
