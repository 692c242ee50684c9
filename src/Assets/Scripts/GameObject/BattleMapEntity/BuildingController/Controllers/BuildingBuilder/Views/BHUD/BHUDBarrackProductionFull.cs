/*
 * Variant of the barrack training hint that shows only when the barrack's production exists, is
 * paused and population storage is full. The visibility rules of BHUDProductionTrain still apply,
 * with this needShow in place of the default.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDBarrackProductionFull : BHUDBarrackProductionTrain
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();
		GetComponent<Image>().color = _defaultColor;
	}

	protected override bool needShow()
	{
		Productions.Production production = Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
		bool paused = production != null && production.isPaused();
		// Without a production, paused is false, so the hint stays hidden.
		return paused && Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION);
	}
}
