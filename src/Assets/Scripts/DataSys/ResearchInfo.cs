/*
 * Maps each TID to a research level. getLevel returns at least 1, because a missing key leaves
 * TryGetValue's 0 and Mathf.Max lifts it to 1. setLevel inserts or overwrites.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResearchInfo {

	private Dictionary<TID, int> tidLevel;

	public ResearchInfo() {
		this.tidLevel = new Dictionary<TID, int>();
	}

	public Dictionary<TID, int> getAllResearch() {
		return this.tidLevel;
	}
	
	public int getLevel(TID tid) {
		int level = 1;
		this.tidLevel.TryGetValue(tid, out level);
		return Mathf.Max (level, 1);
	}
	
	public void setLevel(TID tid, int level) {
		if (this.tidLevel.ContainsKey(tid)) {
			this.tidLevel[tid] = level;
		} else {
			this.tidLevel.Add(tid, level);
		}
	}
}
