/*
 * Shows the entity's localized name above it, and uses the can-build event only to move the label
 * along with the entity.
 */
using UnityEngine;
using TMPro;

public class BHUDName : BHUD
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();

		TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
		text.color = _defaultColor;
		text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

		setPositionInMiddleTop();

		show();
	}

	protected override void registerAllListeners()
	{
		_bmEntity.getListenersInterface().addCanBuildListener(moveBuilding, 1);
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		if (_bmEntity != null)
		{
			_bmEntity.getListenersInterface().removeCanBuildListener(moveBuilding);
		}
	}

	/// <summary>
	/// The canBuild value is ignored, and only the position is updated.
	/// </summary>
	private bool moveBuilding(bool canBuild)
	{
		setPositionInMiddleTop();
		return true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		unRegisterAllListeners();
	}
}
