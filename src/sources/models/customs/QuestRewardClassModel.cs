using System.Collections.Generic;
using System;

public class QuestRewardClassModel : BaseModel<QuestRewardClassModel>
{	// data from the Excel columns (must match excel column name)
	public string	Name;
	public int		Rank;
	public int		L; 
	public int		M;
	public int		H;

	private static Dictionary<string,int> gh;

	private static Dictionary<string,int> gi;

	// given a reward class and a rank returns the needed goods as int value
	public static int getReward( int rank, string classs )
	{
		int reward = 0;
		IList<QuestRewardClassModel> all = getAllExcelRows();
		int ii = 0;
		for( ; ii < all.Count; ii++ )
		{
			if( ii > 0 && rank < all[ii].Rank )
			{
				switch (classs)	{
					case "L":reward =  all[ii-1].L; break;
					case "M":reward =  all[ii-1].M; break;
					case "H":reward =  all[ii-1].H; break;
				}
				break;
			}
		}
		//not found in the above for instead of going to the array size minus one array bounds exception we make sure to get the last one
		if( ii == all.Count && ii > 0 )
		{
			switch (classs)	{
				case "L":reward =  all[ii-1].L; break;
				case "M":reward =  all[ii-1].M; break;
				case "H":reward =  all[ii-1].H; break;
			}
		}

		return reward;
	}
}
