/*
 * Shows the attack's star count and destroyed fraction as three star objects, a fill bar and a
 * percentage text. init is guarded so it runs only once, whether Start or other code calls it
 * first, and it registers this counter with the AttackGUIManager singleton. updateData then
 * forwards the star count and the fraction to the two update methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cocos2D;

public class StarsCounter : MonoBehaviour {

	private TextMeshProUGUI _textDamage;
	private Transform		_star1;
	private Transform		_star2;
	private Transform		_star3;
	private TextMeshProUGUI _reward1;
	private TextMeshProUGUI _reward2;
	private TextMeshProUGUI _reward3;
	private float			_percentageDestroyed;
    private Image           _bar;
    private bool            _initialized;

    void Start()
    {
        init();
    }

	public void init () {
        if (_initialized)
            return;

		_textDamage = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
		_textDamage.text = "00%";
		_star1 = transform.Find("Stars/Star01");
		_star2 = transform.Find("Stars/Star02");
		_star3 = transform.Find("Stars/Star03");
		_star1.gameObject.SetActive(false);
		_star2.gameObject.SetActive(false);
		_star3.gameObject.SetActive(false);

		_bar = transform.Find("Bar").GetComponent<Image>();

        // The bar is reset and later filled only when the Image component is found.
        if (_bar != null)
        {
            _bar.fillAmount = 0F;
        }
       Singleton<AttackGUIManager>.Instance.setStarCounter(this);

       _initialized = true;
	}
	
    public void updateData(int stars, float percentageDestroyed){
        updateStars(stars);
        updatePercentageDestroyed(percentageDestroyed);
    }
	public void updateStars (int stars) {
		// Stars are only ever switched on, so the display never goes back down. For example, stars
		// = 2 activates the first two.
		if(stars >= 1) {
			_star1.gameObject.SetActive(true);
		}
		if(stars >= 2) {
			_star2.gameObject.SetActive(true);
		}
		if(stars >= 3) {
			_star3.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Switches a star on and scales it to 1.5 and back over two steps of 0.1 seconds.
	/// </summary>
	private void enableStar(Transform starToEnable){
		starToEnable.gameObject.SetActive(true);
		const float duration = 0.1F;
		CCFiniteTimeAction spawn = new CCScaleTo(duration, 1.5F, 1.5F);
		CCFiniteTimeAction spawnBack = new CCScaleTo(duration, 1.0F, 1.0F);
		CCSequence sequence = new CCSequence(spawn, spawnBack);
		Singleton<CCActionManager>.Instance.AddAction(sequence, starToEnable, false);
	}
	
	public void updatePercentageDestroyed (float percentageDestroyed) {
       
        // The stored value starts at 0, so an update with 0 leaves the initial "00%" text as it
        // is.
        if(percentageDestroyed != _percentageDestroyed){
            _percentageDestroyed = percentageDestroyed;

            if (_bar != null)
            {
                _bar.fillAmount = percentageDestroyed;
            }

            // A value of 0.456 gives a fill of 0.456 and the text "46%". A value of 0.05 gives
            // "05%", and 1 gives "100%".
            _textDamage.text = (_percentageDestroyed * 100F).ToString("00") + "%";
        }

	}
}
