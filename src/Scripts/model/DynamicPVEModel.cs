/*
 * Holds node counts, ranges and timings for dynamic PVE, and draws random values from them: a map
 * cycle count and a difficulty level for easy, medium or hard.
 */
using System;
using UnityEngine;

public class DynamicPVEModel : BaseModel<DynamicPVEModel> {
	public string Name;
	public int NumPlayers;
	public int MaxEasyNodes;
	public int MaxMediumNodes;
	public int MaxHardNodes;
	public int MaxSpecialSingleNodes;
	public int MaxSpecialMultipleNodes;
	public int MinDistance;
	public int MinEasyRange;
	public int MaxEasyRange;
	public int MinMediumRange;
	public int MaxMediumRange;
	public int MinHardRange;
	public int MaxHardRange;
	public int MinSpecialSingleRange;
	public int MaxSpecialSingleRange;
	public int MinSpecialMultipleRange;
	public int MaxSpecialMultipleRange;
	public int MaxRangeRepetitions;
	public int MaxMapCycle;
	public int DestroyedTimeInSec;
	public int RespawnTimeInSec;

	public DynamicPVEModel() {
		
	}

	public int getRndMaxCycle()	{
		// Unity's integer Random.Range excludes its upper bound, hence the + 1: a MaxMapCycle of 3
		// yields 1, 2 or 3.
		return UnityEngine.Random.Range(1, MaxMapCycle+1);
	}

	public int getDifficultyLevel(TID difficulty, int defaultDifficulty=0)	{
		switch ( difficulty ) {
		case TID.TID_DIFFICULTY_EASY:
			return UnityEngine.Random.Range(MinEasyRange, MaxEasyRange+1);
		case TID.TID_DIFFICULTY_MEDIUM:
			return UnityEngine.Random.Range(MinMediumRange, MaxMediumRange+1);
		case TID.TID_DIFFICULTY_HARD:
			return UnityEngine.Random.Range(MinHardRange, MaxHardRange+1);
		// Any other TID returns defaultDifficulty without drawing a random value.
		default:
			return defaultDifficulty;
		}
	}
}
