/*
 * Holds the running score of one battle: stars, countdown seconds, percentage destroyed, hero XP,
 * victory flag, per-resource looted and lootable amounts, star-based extra loot and chest counts,
 * plus rank deltas computed once at construction. BattleController owns one instance. It fills the
 * totals as buildings spawn and the map loads, then raises the current values as buildings are hit
 * or destroyed. Rank, level and name come from the DataPersistent singleton, so the main player
 * and the battle map's player must be available when the object is built and whenever getLevel,
 * getName or the rank getters are called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleInfo
{
	private int curStars;
	private int totalStars;
	private int curSec;
	private int battleTotalSec;
	private float curPercentageDestroyed;
	private int curHeroXP;
	private int totalHeroXP;
	private bool victory;
	protected Dictionary<EResource, int> curReward;
	protected Dictionary<EResource, int> totalReward;
	protected Dictionary<EResource, int> extraLootPerStarsReward;
	private IDictionary<ChestModel, int> totalChests;
	private IDictionary<ChestModel, int> curChests;
	protected int curTreasures;

	/// <summary>
	/// These are defaults only, because the constructor's calculateRank call overwrites both.
	/// </summary>
	int winRank = 1;
    int loseRank = -1;
	
	public BattleInfo(int totalStars,int preBattleTotalSec, int battleTotalSec)
	{
		this.curStars = 0;
		this.totalStars = totalStars;
		// curSec first counts down the pre-battle phase. When BattleController.update brings it to
		// zero, startTheBattle replaces it with getTotalSec, so battleTotalSec only matters from
		// then on.
		this.curSec = preBattleTotalSec;
		this.battleTotalSec = battleTotalSec;
		this.curPercentageDestroyed = 0;
		curReward = new Dictionary<EResource, int>();
		totalReward = new Dictionary<EResource, int>();
		extraLootPerStarsReward = new Dictionary<EResource, int>();
		curChests = new Dictionary<ChestModel, int>();
		totalChests = new Dictionary<ChestModel, int>();
		
		calculateRank();
	}

	public int getLevel()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerLevel();
	}
	
	public string getName()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
	}

	public void incCurStars()
	{
		this.curStars++;

	}
	
	public void incTotalStars()
	{
		this.totalStars++;
	}
	
	public int getCurStars()
	{
		return this.curStars;
	}
	
	public int getTotalStars()
	{
		return this.totalStars;
	}

	public int getCurResourceReward(EResource res)
	{
		int curRes = 0;
		// For a resource never set, TryGetValue leaves curRes at 0, so unknown resources read as
		// 0.
		curReward.TryGetValue(res, out curRes);
		return curRes;
	}
	
	public void setCurResourceReward(EResource res, int curRes)
	{
		curReward[res] = curRes;
	}


	public int getCurExtraLootPerStarReward(EResource res)
	{
		int resLoot;
		extraLootPerStarsReward.TryGetValue(res, out resLoot);
		return resLoot;
	}
	
	public void setCurExtraLootPerStarReward(EResource res, int resLoot)
	{
		extraLootPerStarsReward[res] = resLoot;
	}
		
	public void addCurExtraLootPerStarReward(EResource res, int curRes)
	{
		int curResLoot;
		extraLootPerStarsReward.TryGetValue(res, out curResLoot);
		curResLoot += curRes;
		setCurExtraLootPerStarReward(res, curResLoot);
	}


	/// <summary>
	/// Adds to the looted amount but caps it at the lootable total: with total 500 and current 450,
	/// adding 80 gives 530, which is stored as 500. The total for res must already be registered
	/// through addTotalResourceReward or setTotalResourceReward, because indexing totalReward with
	/// a missing key throws KeyNotFoundException.
	/// </summary>
	public void addCurResourceReward(EResource res, int curRes)
	{
		int curMemoryRes;
		curReward.TryGetValue(res, out curMemoryRes);
		curMemoryRes += curRes;
		if (curMemoryRes >= totalReward[res])
		{
			curMemoryRes = totalReward[res];
		}
		setCurResourceReward(res, curMemoryRes);
	}
	
	public int getTotalResourceReward(EResource res)
	{
		int totRes = 0;
		totalReward.TryGetValue(res, out totRes);
		return totRes;
	}
	
	public void setTotalResourceReward(EResource res, int totRes)
	{
		totalReward[res] = totRes;
	}
	
	public void addTotalResourceReward(EResource res, int totRes)
	{
		int curRes;
		totalReward.TryGetValue(res, out curRes);
		curRes += totRes;
		setTotalResourceReward(res, curRes);
	}
	
	public int getCurSec()
	{
		return curSec;
	}
	
	//returns the current second, after decreasing
	public int decCurSec()
	{
		return --curSec;
	}
	
	public void setCurSec(int sec)
	{
		curSec = sec;
	}
	
	public int getTotalSec()
	{
		return battleTotalSec;
	}
	
	public void setTotalSec(int sec)
	{
		battleTotalSec = sec;
	}
	
	public int getCurHeroXP()
	{
		return curHeroXP; 
	}
	
	public int getTotalHeroXP()
	{
		return totalHeroXP;
	}
	
	public void setCurHeroXP(int newHeroXP)
	{
		curHeroXP = newHeroXP;
	}
	
	public void setTotalHeroXP(int newHeroXP)
	{
		totalHeroXP = newHeroXP;
	}
	
	public void setVictory(bool vic)
	{
		victory = vic;
	}
	
	public bool isVictory()
	{
		return victory;
	}
	
	public float getCurPercentageDestroyed()
	{
		return curPercentageDestroyed;
	}
	
	public void setCurPercentageDestroyed(float newPercentage)
	{
		curPercentageDestroyed = newPercentage;
	}
	
	/// <summary>
	/// Counts chests per model: the first call for a model stores 1 and each later call adds one.
	/// collectChest below keeps the same rule for collected chests.
	/// </summary>
	public virtual void addTotalChest(ChestModel chestModel)
	{
		int num_chests = 0;
		if (!totalChests.TryGetValue(chestModel, out num_chests))
			totalChests.Add(chestModel, 1);
		else
		{
			++num_chests;
			totalChests[chestModel] = num_chests; 
		}
	}
	
	public virtual void collectChest(ChestModel chestModel)
	{
		int num_chests = 0;
		if (!curChests.TryGetValue(chestModel, out num_chests))
			curChests.Add(chestModel, 1);
		else
		{
			++num_chests;
			curChests[chestModel] = num_chests; 
		}
	}
	
	/// <summary>
	/// Returns the dictionary itself, so callers see later changes, and BattleController reads the
	/// count back right after collectChest.
	/// </summary>
	public virtual IDictionary<ChestModel, int> getCurTreasures()
	{
		return curChests;
	}
	
	public virtual IDictionary<ChestModel, int> getTotalTreasures()
	{
		return totalChests;
	}

	private void calculateRank()
    {
        int atkerRank = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getRank();
        int defRank = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getRank();
        // A negative or zero gap clamps to 1 and large gaps to 45. Diff 10 gives winRank
        // (int)28.56 = 28 and loseRank -(int)19.07 = -19, while diff 45 gives 25 and -17.
        int diff = Mathf.Clamp(defRank - atkerRank,1,45);

        winRank = Mathf.Max((int)(-0.0794 * diff + 29.35838), 1);
        loseRank = Mathf.Max((int)(-0.0531 * diff + 19.60453), 1) * (-1);
	}
	
	public int getAtkerRank()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getRank();
	}
	
	public int getDefRank()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getRank();
	}

	public int getWinRank()
	{
		return winRank;
	}

	public int getLoseRank()
	{
		return loseRank;
	}
}
