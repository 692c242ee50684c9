/*
 * Move data for a resource cart: its model, its gold, food and gem rewards, and its chest models.
 * Each has-check is true only when the amount is above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigMapResourceMoveInfo : BigMapMoveInfo
{
	public CartModel cartModel;

	public int goldReward;
	public int foodReward;
	public int gemsReward;
	public IList<ChestModel> chestsModels;

	public BigMapResourceMoveInfo()
	{

	}
	public bool hasGoldReward()
	{
		return goldReward > 0;
	}
	public bool hasFoodReward()
	{
		return foodReward > 0;
	}
	public bool hasGemsReward()
	{
		return gemsReward > 0;
	}


}
