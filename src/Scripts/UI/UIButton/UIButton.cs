/*
 * Unity UI Button that drops clicks arriving within 0.1 seconds of the last accepted click on any
 * UIButton, or while a pointer is held on any UIButton. By default each click also plays an effect
 * and a short scale pulse.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Cocos2D;


public class UIButton : UnityEngine.UI.Button {
	private int _isInOverlay;
	
	private const float CANCEL_DOUBLE_CLICK_TIMER = 0.1f;
	private static double doubleClickTimer;
	public bool _addEffect = true;
    public string _effect = "GUIButtonEffect";
    public override void OnPointerClick(PointerEventData eventData)
    {
        // The timer and the pressed flag are static and shared by every UIButton; Unity sends
        // pointer-up before click, so a lone press has already cleared the flag when its click
        // arrives.
        if (!_buttonDownCount && SingletonEntity< GlobalTimePlanner>.Instance.isComplete(doubleClickTimer))
        {
            base.OnPointerClick(eventData);
            doubleClickTimer = SingletonEntity< GlobalTimePlanner>.Instance.nowSec() + CANCEL_DOUBLE_CLICK_TIMER;
        }
    }

    static bool _buttonDownCount;
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        _buttonDownCount = true;

    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        _buttonDownCount = false;

    }
    protected override void Awake()
    {
        base.Awake();
        if (_addEffect)
        {
            onClick.AddListener(delegate()
            {
                executeEffect();
            });
        }
    }

    public void executeEffect()
    {
        Singleton<BattleMap>.Instance.addEffectAndPlay(_effect, 0,0,0,0,0);

        // Unity's == reports a destroyed object as null, so the pulse is skipped if the button is
        // gone by now.
        if (this == null)
        {
            return;
        }
        CCScaleTo scale = new CCScaleTo(0.05f, 0.9f);
        CCScaleTo unscale = new CCScaleTo(0.05f, 1f);

        CCSequence seq = new CCSequence(scale, unscale);

        CCActionManager.Instance.AddAction(seq, transform, false);
    }

	public bool isInOverlay()
	{
        return _isInOverlay == 1;
	}
}
