/// <summary>
/// Bundles a player's subsystems, all passed in except moveBaseSys, and exposes them through
/// getters and setters. levelUp sets the next level through PlayerInfo, then reports the level to
/// the main player's quest system. After that it notifies listeners and plays a level-up effect.
/// dispose releases the subsystems that need it. The nested PlayerInfo wraps a SimpleJSON node
/// whose short keys hold the player's persisted fields.
/// </summary>
public class Player {
	public delegate void OnPlayerLevelUp(int level);
	/// <summary>
	/// Raised by levelUp with the new level; dispose removes all subscribers.
	/// </summary>
	public event OnPlayerLevelUp onPlayerLevelUp; 

	private PlayerInfo playerInfo;
	private AvaliableUnitsForAttackSys attAvaliableUnitsSys;
	private AvaliableUnitsForScoutSys scoutAvaliableUnitsSys;
	private AvaliableManaForAttackSys avaliableManaSys;
	private QuestSys questSys;
	private ItemInventory itemInventory;
	private SpellEquipped spellEquipped;
	private ResearchInfo reserachInfo;
	private ResourceManager resourceManager;
	private BigMapMoveBaseSys moveBaseSys;
	private GarnoVik.Replay.ReplaySys replaySys;
	private CaravanManager caravanM;

	private CaptureManager captureManager;

	public Player(PlayerInfo playerInfo, AvaliableUnitsForAttackSys attAvaliableUnitsSys, AvaliableUnitsForScoutSys scoutAvaliableUnitsSys, AvaliableManaForAttackSys avaliableManaSys,
		QuestSys questSys, ItemInventory itemInventory, SpellEquipped spellEquipped, ResearchInfo reserachInfo, ResourceManager resourceManager, GarnoVik.Replay.ReplaySys replaySys, CaravanManager caravanM, CaptureManager captureMan) {
		
		this.playerInfo = playerInfo;
		this.attAvaliableUnitsSys = attAvaliableUnitsSys;
		this.scoutAvaliableUnitsSys = scoutAvaliableUnitsSys;
		this.avaliableManaSys = avaliableManaSys;
		this.questSys = questSys;
		this.itemInventory = itemInventory;
		this.spellEquipped = spellEquipped;
		this.reserachInfo = reserachInfo;
		this.resourceManager = resourceManager;
		// Built here with 0.0 instead of being injected, and no setter replaces it.
		this.moveBaseSys = new BigMapMoveBaseSys (0.0);

		this.replaySys = replaySys;

		this.caravanM = caravanM;

		this.captureManager = captureMan;
	}

	public ItemInventory getItemInventory() {
		return this.itemInventory;
	}

	public SpellEquipped getSpellEquipped() {
		return this.spellEquipped;
	}

	public ResearchInfo getReserachInfo() {
		return this.reserachInfo;
	}

	public ResourceManager getResourceM() {
		return this.resourceManager;
	}

	public CaravanManager getCaravanM() {
		return caravanM;
	}

	public CaptureManager getCaptureMan() {
		return this.captureManager;
	}

	public PlayerInfo getPlayerInfo() {
		return this.playerInfo;
	}
	
	public AvaliableUnitsForAttackSys getAttackAvaliableUnitsSys() {
		return this.attAvaliableUnitsSys;
	}

	public AvaliableUnitsForScoutSys getScoutAvaliableUnitsSys() {
		return this.scoutAvaliableUnitsSys;
	}

	public BigMapMoveBaseSys getBigMapMoveBaseSys() {
		return this.moveBaseSys;
	}
	
	public AvaliableManaForAttackSys getAvaliableManaSys() {
		return this.avaliableManaSys;
	}
	
	public QuestSys getQuestSys() {
		return this.questSys;
	}

	public GarnoVik.Replay.ReplaySys getReplaySys() {
		return this.replaySys;
	}
	
	public bool isPlayerNode (string nodeIDOther) {
		// Ordinary string equality on the "pid" value, so case and whitespace must match exactly.
		return playerInfo.getPlayerID () == nodeIDOther;
	}
	
	/// <summary>
	/// Order matters: setPlayerLevel writes the level first, sends the server update, fires the
	/// analytics events and saves the level, so every later step reads the new level. The quest
	/// action goes to the main player from DataPersistent, not to this instance's questSys.
	/// </summary>
	public void levelUp () {
		playerInfo.setPlayerLevel (playerInfo.getPlayerLevel () + 1);
		Singleton<DataPersistent>.Instance.getMainPlayer ().getQuestSys ().doAction (QuestContidion.ActionsE.reach_level, string.Empty, playerInfo.getPlayerLevel ());
		if (onPlayerLevelUp != null) {
			onPlayerLevelUp (playerInfo.getPlayerLevel());
		}
		Singleton<BattleMap>.Instance.addEffectAndPlay ("EXP Level Up", 0, 0, 0, 0, 0);
	}

	public void setPlayerInfo(PlayerInfo pInfo) {
		this.playerInfo = pInfo;
	}
	
	public void setAvaliableUnitsForAttackSys(AvaliableUnitsForAttackSys pInfo) {
		this.attAvaliableUnitsSys = pInfo;
	}

	public void setAvaliableUnitsForScoutSys(AvaliableUnitsForScoutSys pInfo) {
		this.scoutAvaliableUnitsSys = pInfo;
	}
	
	public void setAvaliableManaForAttackSys(AvaliableManaForAttackSys pInfo) {
		this.avaliableManaSys = pInfo;
	}
	
	public void setQuestSys(QuestSys pInfo) {
		this.questSys = pInfo;
	}
	
	public void setItemInventory(ItemInventory pInfo) {
		this.itemInventory = pInfo;
	}
	
	public void setSpellEquipped(SpellEquipped pInfo) {
		this.spellEquipped = pInfo;
	}
	
	public void setResearchInfo(ResearchInfo pInfo) {
		this.reserachInfo = pInfo;
	}
	
	public void setResourceManager(ResourceManager pInfo) {
		this.resourceManager = pInfo;
	}

	/// <summary>
	/// Only the item inventory, quest system, resource manager and attack-units system are
	/// disposed, and the caravan manager gets onGameClose. The other subsystems are left untouched.
	/// Each call is null-guarded, so partly built players can be disposed.
	/// </summary>
	public void dispose() {
		onPlayerLevelUp = null;
		
		if (itemInventory != null) {
			itemInventory.dispose ();
		}

		if (questSys != null) {
			questSys.dispose ();
		}

		if (resourceManager != null) {
			resourceManager.dispose ();
		}

		if (caravanM != null) {
			caravanM.onGameClose ();
		}

		if (attAvaliableUnitsSys != null) {
			attAvaliableUnitsSys.dispose ();
		}
	}
	
	/// <summary>
	/// Reads and writes fields in a SimpleJSON node. The keys are pid, pn, xp, l, cn, ci, t,
	/// m{x,y}, sct, ua and r. The parameterless constructor leaves data null, and every accessor
	/// dereferences it directly.
	/// </summary>
	public class PlayerInfo {
		public delegate void TimeChanged(double cTime);
		public event TimeChanged OnShieldTimeChanged; 

		private SimpleJSON.JSONNode data;
		
		public PlayerInfo(SimpleJSON.JSONNode data) {
			this.data = data;
		}
		
		public PlayerInfo() {
		}
		
		public string getPlayerID() {
			return data ["pid"].Value;
		}
		
		public string getPlayerName() {
			return data ["pn"].Value;
		}
		
		public int getPlayerXP() {
			return data ["xp"].AsInt;
		}
		
		public int getPlayerLevel() {
			return data ["l"].AsInt;
		}
		
		public string getClanName() {
			return data ["cn"].Value;
		}
		
		public int getClanID() {
			return data ["ci"].AsInt;
		}

		public TID getType() {
			return (TID)data["t"].AsInt;
		}
		
		public Point getMapCell() {
			// The cell is stored as a nested object m with x and y, read back as integers.
			return new Point (data ["m"] ["x"].AsInt, data ["m"] ["y"].AsInt);
		}

		public void setMapCell(Point mapCell) {
			// Coordinates are written as strings; the getter's AsInt parses them back.
			data ["m"] ["x"] = mapCell.x.ToString ();
			data ["m"] ["y"] = mapCell.y.ToString ();
		}
		
		/// <summary>
		/// Converts the big-map cell into sector grid space, then flattens it to a single index in
		/// that space.
		/// </summary>
		public int getMapCellID() {
			Point cell = this.getMapCell ().gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
			int idx = cell.cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);

			return idx;
		}
		
		public double getShieldCT() {
			return data ["sct"].AsDouble;
		}
		
		public bool isUnderAttack() {
			// "ua" holds a time; the player counts as under attack until the global time planner
			// reports that time complete.
			return !SingletonEntity<GlobalTimePlanner>.Instance.isComplete (data ["ua"].AsDouble);
		}
		
		public int getRank() {
			return data ["r"].AsInt;
		}

		public SimpleJSON.JSONNode getData() {
			return data;
		}
		
		public void setPlayerID(int pid) {
			data ["pid"].AsInt = pid;
		}
		
		public void setPlayerName(string pn) {
			data ["pn"].Value = pn;
		}
		
		public void setPlayerXP(int pxp) {
			data ["xp"].AsInt = pxp;
		}
		
		/// <summary>
		/// The network payload uses the main player's ID and cell, not this node's data, and has
		/// the shape {"i":id,"m":{"x","y"},"n":{"l":level}}. Any exception while building or
		/// sending it is swallowed, so the level write and the local events below always run.
		/// </summary>
		public void setPlayerLevel(int level) {
			data ["l"].AsInt = level;
			try {
				var playerCell = Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().getMapCell ();
				SimpleJSON.JSONNode toSend = SimpleJSON.JSONNode.Parse ("{}").AsObject;

				toSend ["i"] = Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().getPlayerID ();
				toSend ["m"] ["x"]= playerCell.x.ToString ();
				toSend ["m"] ["y"]= playerCell.y.ToString ();
				toSend ["n"] ["l"] = level.ToString ();

				GarnoVik.Game.Client.emitCmd (GarnoVik.Game.CMD.NodeUpdate, toSend.ToString ());
			}catch (System.Exception) {
				
			}

			// The last level saved locally (default "1") decides which events fire, one per level
			// gained. For example, saved 3 and new 5 sends events for 4 and 5. A lower or equal
			// level sends none but is still saved.
			int beforeLevel = int.Parse (SaveSys.getString ("CURRENT_LEVEL", "1"));
			if (beforeLevel < level) {
				for (int i = beforeLevel; i < level; i++) {
					CustomEventsSystem.sendEvent_player_reach_level (i + 1);
				}
			}

			SaveSys.setString ("CURRENT_LEVEL", level.ToString ());	
		}
		
		public void setClanName(string cn) {
			data ["cn"].Value = cn;
		}
		
		public void setClanID(int cid) {
			data ["ci"].AsInt = cid;
		}
		
		public void setShieldCT(double sh) {
			// Subscribers receive the new shield time right after it is stored.
			data ["sct"].AsDouble = sh;
			if (OnShieldTimeChanged != null) {
				OnShieldTimeChanged(sh);
			}
		}
		
		public void setRank(int rank) {
			// Stored as a string; getRank's AsInt parses it back.
			data ["r"] = rank.ToString ();
		}

		public void setPlayerTID(TID tid) {
			// The TID is stored in its integer string form, which getType casts back.
			data ["t"] = tid.ToStringAsInt ();
		}
	}
}
