/*
 * Animates a hero experience bar on the end dialog. updateData sets the starting values, and
 * Update then adds the gained experience over _totalTime, levelling up each time the bar fills.
 */
using UnityEngine;

public class EndDialogHeroExp : MonoBehaviour
{
	private bool _movingBar;

	private bool _levelUp;

	private Transform _levelUpText;

	private TMPro.TextMeshProUGUI _expText;

	private Transform _bar;

	private float _totalTime;

	private float _currentTime;

	private float _acumExp;

	private float _curExp;

	private int _maxExpCurLevel;

	private float _expGet;

	public void init()
	{
		this._levelUpText = base.transform.Find("ExperienceCounter/LevelUpText");
		this._levelUpText.gameObject.SetActive(false);
        this._expText = base.transform.Find("ExperienceCounter/Text").GetComponent<TMPro.TextMeshProUGUI>();
        this._bar = base.transform.Find("ExperienceCounter/bar");
	}

	public void updateData(int hero, BattleInfo battleInfo)
	{
		Sprite sprite = Resources.Load<Sprite>("gui/units/HeroIcon");
        base.transform.Find("ExperienceCounter/HeroImage").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        base.transform.Find("ExperienceCounter/HeroImage/Text").GetComponent<TMPro.TextMeshProUGUI>().text = "Lvl " + 1;
		this._maxExpCurLevel = 200;
		this._curExp = 10f;
		this._expGet = 1000f;
		this._acumExp = 0f;
		CSTransform.setScale(this._bar, this._acumExp / this._maxExpCurLevel, 1f);
		this._totalTime = 1f;
		this._currentTime = 0f;
		this._movingBar = true;
        base.transform.Find("ExpAmount").GetComponent<TMPro.TextMeshProUGUI>().text = "+" + this._expGet + " exp";
	}

	/// <summary>
	/// Each level-up doubles the experience needed for the next level.
	/// </summary>
	public void levelUp()
	{
		this._maxExpCurLevel *= 2;
		this._levelUpText.gameObject.SetActive(true);
	}

	private void Update()
	{
		if (!this._movingBar)
		{
			return;
		}
		this._currentTime += Time.deltaTime;
		if (this._currentTime >= this._totalTime)
		{
			this._currentTime = this._totalTime;
		}
		// Each frame adds a share of the gain in proportion to the frame time; the last frame is
		// not clamped, so the sum can overshoot _expGet.
		float expStep = Time.deltaTime / this._totalTime * this._expGet;
		this._curExp += expStep;
		this._acumExp += expStep;
		// The scale is computed before the wrap, so on a level-up frame it can briefly exceed 1.
		float barScale = this._curExp / this._maxExpCurLevel;
		if (this._curExp >= this._maxExpCurLevel)
		{
			this._curExp -= this._maxExpCurLevel;
			this.levelUp();
		}
		CSTransform.setScale(this._bar, barScale, 1f);
		this._expText.text = Mathf.Floor(this._curExp).ToString("#.") + "/" + this._maxExpCurLevel;
		if (this._currentTime >= this._totalTime)
		{
			this._movingBar = false;
			// Removes that overshoot. With a start of 10, a max of 200, a gain of 1000 and 0.3
			// frames, the bar goes 110 of 400, then 10 of 800, then 310, then 610; 1200
			// accumulated minus 1000 takes 200 off, ending at 410/800.
			this._curExp -= this._acumExp - this._expGet;
			barScale = this._curExp / this._maxExpCurLevel;
			CSTransform.setScale(this._bar, barScale, 1f);
			this._expText.text = this._curExp.ToString("#.") + "/" + this._maxExpCurLevel;
		}
	}
}
