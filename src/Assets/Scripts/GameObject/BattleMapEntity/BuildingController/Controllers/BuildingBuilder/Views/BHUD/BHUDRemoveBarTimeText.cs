/*
 * Shows the remaining removal time above a map entity. It reads the entity controller's bar helper
 * on ticks gated by a Regulator and rewrites the text only when the formatted time changes. init
 * must run first, because it creates the text reference and the regulator that LateUpdate depends
 * on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BHUDRemoveBarTimeText : BHUD
{
	private TextMeshProUGUI _text;
	private Image _bar;
	public Color _defaultColor = Color.white;
	private string _currentTimeStr;
	private float _factor;
	private Regulator _regulator;
	private BarHelper barHelper;

	public override void init()
	{
		base.init();
		_text = GetComponent<TextMeshProUGUI>();

		_text.color = _defaultColor;	// no problem with monsters
		_text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
		_currentTimeStr = string.Empty;
		_regulator = new Regulator(1f, true);
		
		setPositionInMiddleTop();

		show();
	}

	public override void setPositionInMiddleTop() 
	{
		var buildingSize = _bmEntity.getCommonModel().getTotalSize();

		// Only the y of this value is used below. For example, a total size y of 4 gives 4 * 0.5 *
		// 0.16375 * 0.5 = 0.16375, plus _offsetYPosition.
		transform.position = buildingSize.y * 0.5f * Vector3.up * 0.16375f * 0.5f 
		                     + Vector3.up * _offsetYPosition;

		var center = _bmEntity.getCenter();
		// x comes from the entity centre. y is that centre's y raised by the offset computed
		// above.
		CSTransform.setPosition(transform, center.x, center.y + transform.position.y);
	}

	private void checkTime()
	{
		if(_bmEntity != null)
		{
			var barHelper = _bmEntity.getController().getBarHelper();
			if(barHelper != null)
			{
				// One second is added to the remaining time before formatting. Comparing against
				// the last string avoids reassigning identical text on every ready tick.
				string timeStr = TimeUtils.getTimeString(barHelper.getRemainingTime() + 1);
				if(timeStr != _currentTimeStr)
				{
					_currentTimeStr = timeStr;
					_text.text = _currentTimeStr;
				}
			}
		}
	}

	private void LateUpdate()
	{
			// _regulator is only created in init, so this guard keeps LateUpdate idle until then.
			if(_regulator == null) return; 

			if (_regulator.isReady()) 
			{
				checkTime();
			}
	}
}
