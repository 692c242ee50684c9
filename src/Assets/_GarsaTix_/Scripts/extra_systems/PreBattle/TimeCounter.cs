/*
 * Shows a time value through TimeUtils and rewrites the text only when the value changes. init
 * must run first to find the text.
 */
using UnityEngine;
using TMPro;

public class TimeCounter : MonoBehaviour {

	private TextMeshProUGUI _text;
	private float _time;

	public void init () {
		_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
	}
	
	public void updateTime (float time) {
		if(_time != time) {
			_time = time;
			_text.text = TimeUtils.getTimeString((double)time);
		}

	}


}
