/*
 * Shows the pre-battle countdown. Outside scout mode it subscribes to the battle controller's
 * OnTimeChanged event and formats each second count with TimeUtils, and in scout mode it hides its
 * parent instead.
 */
using UnityEngine;

public class PreBattleTime : MonoBehaviour {

    private TMPro.TextMeshProUGUI _text;

    void Start()
    {
		if (!Singleton<SceneManager>.Instance.isScout()) {
			_text = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
			Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTimeChanged += onTimeChangedHandler;
		} else {
			transform.parent.gameObject.SetActive(false);
		}
    }

    private void onTimeChangedHandler(int sec)
    {
        _text.text = TimeUtils.getTimeString(sec);
    }

    void OnDestroy()
    {
        // The singleton or its attack manager may already be gone at teardown. Removing a handler
        // that was never added, as in scout mode, has no effect.
        if (Singleton<BattleMap>.Instance != null && Singleton<BattleMap>.Instance.getAttackManager() != null)
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTimeChanged -= onTimeChangedHandler;
    }
}
