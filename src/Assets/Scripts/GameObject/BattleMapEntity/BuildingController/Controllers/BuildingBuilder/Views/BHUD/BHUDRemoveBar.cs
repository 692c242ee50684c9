/*
 * Removal progress bar. It starts empty and each frame fills with the elapsed share of the entity
 * controller's current timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDRemoveBar : BHUD
{
	private Image _bar;

	public override void init()
	{
		base.init();
		_bar = GetComponent<Image>();
		_bar.fillAmount = 0f;

		setPositionInMiddleTop();

		show();
	}

	private void LateUpdate()
	{
		if (_bmEntity == null) return;

		BarHelper barHelper = _bmEntity.getController().getBarHelper();
		// With no timer running or a zero total, the bar keeps its last fill. Otherwise 45 s
		// remaining of 60 gives 0.25.
		if (barHelper != null && barHelper.getTotalTimeSec() > 0)
		{
			_bar.fillAmount = 1f - (float)(barHelper.getRemainingTime() / barHelper.getTotalTimeSec());
		}
	}
}
