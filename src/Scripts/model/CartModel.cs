/*
 * Describes a cart with a lifetime and flags for which resources it carries, and maps a reward
 * split to a cart row.
 */
using UnityEngine;

public class CartModel : BaseModel<CartModel> {

	public string Name;
	public TID TID;
	public string ExportName;
	public string ExportNameBase;
	public int LifeTimeD;
	public int LifeTimeH;
	public int LifeTimeM;
	public bool ContaintGold;
	public bool ContaintFood;
	public bool ContaintGem;
	public string LootItem;
	
	public CartModel() {
		
	}

	public bool hasGoldReward()	{
		return ContaintGold;
	}
	
	public bool hasFoodReward()	{
		return ContaintFood;	
	}

	public bool hasGemsReward()	{
		return ContaintGem;
	}

	public double getLifeTimeSec()	{
		// There is no seconds column, so only days, hours and minutes are converted and summed.
		double totalTimeInSec = TimeUtils.day2Sec(LifeTimeD) + TimeUtils.hour2Sec(LifeTimeH) + TimeUtils.min2Sec(LifeTimeM);
		return totalTimeInSec;
	}

	public static CartModel getCartModel( int goldReward, int foodReward, int gemsReward )	{
		CartModel result = null;

		// Every branch that finds gold or food returns level 1 of TID_RESOURCE_KART. When gold and
		// food are both zero, even if gems are positive, a warning is logged and the result is
		// null.
		if (goldReward > 0 && foodReward > 0 && gemsReward > 0) {
			result = getByTID( TID.TID_RESOURCE_KART, 1);
		} else if (goldReward > 0 && foodReward > 0) {
			result = getByTID( TID.TID_RESOURCE_KART, 1);
		} else if (goldReward > 0) {
			result = getByTID( TID.TID_RESOURCE_KART, 1);
		} else if (foodReward > 0) {
			result = getByTID( TID.TID_RESOURCE_KART, 1);
		} else {
			Debug.LogWarning("Cart Model not specified. Maybe has empty resource?");
		}

		return result;
	}

	public bool containsResource()	{
		return ContaintGold || ContaintFood || ContaintGem;
	}
}
