/*
 * Debug editor window for placing a player base node on the big map. Opening it reads the node's
 * level, loads all NPCModel rows as selectable battle maps and rebuilds the node. Each edit of the
 * name, level or area in the IMGUI window rebuilds the node so the map shows it right away. Saving
 * renames the node after the chosen map, fills that map's level-file JSON with the node's player
 * info and posts a create-user request. The reply handler then gives the node its final ID, saves
 * the game state, can make it the start game state in config.txt, and saves the big-map cell
 * state.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BMPVXSaveWinDebug : BMNodeSaveWinDebug {
	private const string levelMapExample = "-1";
	private IList<NPCModel> npcModels;
	private string[] mapNames;
	private int mapIndx = 0;
	private string[] imgNames;
	private int imgIndx = 0;
	private Vector2 mapScrollPos;
	private Vector2 imgpScrollPos;
	/// <summary>
	/// True for non-PVP nodes, whose level is shown read-only from the model.
	/// </summary>
	private bool blockLevel;
	/// <summary>
	/// The model level as text, or "0" if it does not parse as an int.
	/// </summary>
	private string defaultLevel;
	/// <summary>
	/// Parsed with int.Parse by save and recreateNode, so it must hold a number. A value of "-1"
	/// blocks saving.
	/// </summary>
	public string levelXPStr = "1";
	/// <summary>
	/// Level shown as THLvl for PVP nodes.
	/// </summary>
	public string thLevelStr = "-1";
	private bool editLvl;
	/// <summary>
	/// When set, the saved game state becomes StartGameState in config.txt.
	/// </summary>
	private bool isMainPB;

	private GUIContent isMainPBLabel = new GUIContent(" MainPlayerBase ", "Is Main Player Base");
	/// <summary>
	/// Built in save and completed in onPlayerCreated, so save must run before the reply arrives.
	/// </summary>
	private JSONNode gameStateNode;

	public BMPVXSaveWinDebug() {
	}

	private void Awake() {
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// PVP nodes get an editable level and show the model level as THLvl. Other nodes keep the
	/// model level, which is copied into levelXPStr as well.
	/// </summary>
	public override void open(BigMapGraphNode bigMapGraphNode) {
		base.open(bigMapGraphNode);
		editLvl = bigMapGraphNode.getBigMapNodeInfo().model.isPVP();
		if (editLvl) {
			blockLevel = false;
			thLevelStr = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
		} else {
			levelXPStr = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
			blockLevel = true;
			defaultLevel = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
			int num;
			if (!int.TryParse(defaultLevel, out num)) {
				defaultLevel = "0";
			}
		}
		loadMaps();
		onNameChanged();
	}

	/// <summary>
	/// Hides the window and removes the node being edited from the graph.
	/// </summary>
	private void close() {
		base.gameObject.SetActive(false);
		BigMapNodeInfo bigMapNodeInfo = this.bigMapGraphNode.getBigMapNodeInfo();
		Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID);
	}

	/// <summary>
	/// Keeps the node creator's input switched off on every frame while this window is active.
	/// </summary>
	private void Update() {
		nodeCreator.setInputEnabled(false);
	}

	/// <summary>
	/// Runs on each IMGUI pass. Text fields are compared with their previous values so that the
	/// change handlers fire only on real edits. An empty level is not passed on, so recreateNode
	/// never parses an empty string.
	/// </summary>
	protected override void saveWindowHandler(int windowID) {
		if (this.bigMapGraphNode == null) {
			return;
		}
		BigMapNodeInfo bigMapNodeInfo = this.bigMapGraphNode.getBigMapNodeInfo();
		GUILayout.BeginHorizontal();
		isMainPB = GUILayout.Toggle(isMainPB, isMainPBLabel, GUILayout.ExpandWidth(false));
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Player name:");
		string oldName = playerName;
		playerName = GUILayout.TextField(playerName);
		if (!oldName.Equals(playerName)) {
			onNameChanged();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Node type: ");
		GUILayout.Label(bigMapNodeInfo.model.Name);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		if (blockLevel) {
			GUILayout.Label("Level XP: " + defaultLevel);
		} else {
			GUILayout.Label("THLvl: " + thLevelStr);
			GUILayout.Label("Level XP:");
			string oldLvl = levelXPStr;
			levelXPStr = GUILayout.TextField(levelXPStr);
			if (oldLvl != levelXPStr && !string.IsNullOrEmpty(levelXPStr)) {
				onLvlChanged();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Area:");
		string oldArea = area;
		area = GUILayout.TextField(area);
		if (!oldArea.Equals(area)) {
			onAreaChanged();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		int posY = 30;
		GUILayout.Label("BattleMap Sel.:");
		if (mapNames != null && mapNames.Length > 0) {
			GUILayout.Label(mapNames[mapIndx]);
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Battle Maps:");
		GUILayout.EndHorizontal();
		posY = 160;
		GUILayout.BeginVertical("box");
		GUILayout.BeginHorizontal();
        // The scroll content is 25 px per map name, matching the rows of the one-column selection
        // grid.
        mapScrollPos = GUI.BeginScrollView(new Rect(10f, posY, saveWindowRect.width - 30f, 200f), mapScrollPos, new Rect(10f, 0f, saveWindowRect.width - 30f, mapNames.Length * 25f));
		mapIndx = GUI.SelectionGrid(new Rect(0f, 0f, saveWindowRect.width, mapNames.Length * 25f), mapIndx, mapNames, 1);
		GUI.EndScrollView();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Space(150f);
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Label("Node Imgs:");
		GUILayout.EndVertical();
		posY += 185;
		GUILayout.BeginHorizontal();
		// Saving is refused while the name or area still holds EXAMPLE or the level is "-1". A
		// successful save turns debug node creation off and hides the window.
		if (GUILayout.Button(SAVE_NODE)) {
			if (playerName.Equals(EXAMPLE)) {
				Debug.Log("Enter a Name for the player!");
				return;
			}
			if (levelXPStr.Equals("-1")) {
				Debug.Log("Enter a Level for the player!");
				return;
			}
			if (area.Equals(EXAMPLE)) {
				Debug.Log("Enter the area");
				return;
			}
			save();
			BigMapNodeCreator.debugOn = false;
			base.gameObject.SetActive(false);
		}
		if (GUILayout.Button("Close")) {
			close();
		}
		GUILayout.EndHorizontal();
	}

	public override void save() {
		BigMapNodeInfo bigMapNodeInfo = this.bigMapGraphNode.getBigMapNodeInfo();
		bigMapNodeInfo.playerName = playerName;
		int level = int.Parse(levelXPStr);
		// PVE nodes never get level 0; it becomes 1.
		if (bigMapNodeInfo.model.isPVE() && level == 0) {
			level = 1;
		}
		Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID);
		// Prefixes the ID with the map name without spaces plus "__". For example, map "Fort A"
		// and ID 7 give "FortA__7".
		bigMapNodeInfo.ID = npcModels[mapIndx].Name.Replace(" ", string.Empty) + "__" + bigMapNodeInfo.ID;
		Singleton<BigMap>.Instance.createAndAddBigMapNode(bigMapNodeInfo);
		string data = InputOutputString.readFile(npcModels[mapIndx].LevelFile);
		gameStateNode = JSONNode.Parse(data).AsObject;
		// The "pi" block gets the node's ID, name, level, type, cell and area. pid is replaced
		// again once the reply arrives.
		gameStateNode["pi"]["pid"] = bigMapNodeInfo.ID;
		gameStateNode["pi"]["pn"] = bigMapNodeInfo.playerName;
		gameStateNode["pi"]["l"] = level.ToString();
		gameStateNode["pi"]["t"] = TIDExtensions.ToStringAsInt(bigMapNodeInfo.model.TID);
		gameStateNode["pi"]["m"]["x"] = bigMapNodeInfo.cell.x.ToString();
		gameStateNode["pi"]["m"]["y"] = bigMapNodeInfo.cell.y.ToString();
		gameStateNode["pi"]["ai"] = bigMapNodeInfo.area;

		// The request body has one field, "a": a comma-joined string of the map file name, player
		// name, type, level, cell x, cell y and area.
		string post = "{" + '"' + "a" + '"' + ":" + '"' + npcModels[mapIndx].Name + ".json,"+ bigMapNodeInfo.playerName + "," + TIDExtensions.ToStringAsInt(bigMapNodeInfo.model.TID) + "," + level + "," + bigMapNodeInfo.cell.x.ToString() + "," + bigMapNodeInfo.cell.y.ToString() + "," + bigMapNodeInfo.area.ToString() + '"' + "}";
		Debug.Log("XXX " + bigMapNodeInfo.cell.x + "YYY  " + bigMapNodeInfo.cell.y);
        
		GarnoVik.Game.GameClient c = GarnoVik.Game.Client.getClientSingleton();
		string url = "http://203.0.113.10:18001/api/v1/users/create";
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");

		// onPlayerCreated runs when the reply comes back.
		c.POST(url, headers, post, onPlayerCreated);
	}

	private void onPlayerCreated(string httpStatus, string responseData) {
		Debug.Log("responseData " + responseData);
		JSONNode jSONNode = GarnoVik.Game.Common.str2JsonNode(responseData);
		// The final ID is the returned id followed by a new GUID, so each save writes a distinct
		// file under level/gamestates.
		string text = jSONNode["id"].Value + System.Guid.NewGuid().ToString();
		string path = "level/gamestates/" + text + ".json";
		gameStateNode["pi"]["pid"] = text;
		InputOutputString.saveFile(path, gameStateNode.ToString());
		if (isMainPB) {
			IniParser iniParser = new IniParser("config.txt");
			iniParser.Remove("StartGameState");
			iniParser.Set("StartGameState", text, "init with gamestate");
			iniParser.saveWithWWW("config.txt");
		}
		BigMapNodeInfo bigMapNodeInfo = this.bigMapGraphNode.getBigMapNodeInfo();
		// The node is removed and re-added under the new ID, and the field is pointed at the new
		// node.
		Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(this.bigMapGraphNode.getBigMapNodeInfo().ID);
		bigMapNodeInfo.ID = text;
		this.bigMapGraphNode = Singleton<BigMap>.Instance.createAndAddBigMapNode(bigMapNodeInfo);
		// Finds the sector cell holding the node's position and saves that cell's state to a file
		// named by its index padded to five digits. For example, key 42 writes
		// bm_cell_id00042.json.
		Point point = GridExtensions.worldSpaceToGridSpace(this.bigMapGraphNode.getPos(), Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int key = GridExtensions.cellToIndx(point, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		JSONNode json = Singleton<JSONManager>.Instance.getBigMapCellIDState(key);
		string path2 = "/level/bigmap/" + "bm_cell_id" + key.ToString("00000") + ".json";
		InputOutputString.saveFile(path2, json.ToString());
	}

	private void loadMaps() {
		// mapNames follows the order of npcModels, so mapIndx indexes both.
		npcModels = BaseModel<NPCModel>.getAllExcelRows();
        mapNames = new string[npcModels.Count];
        for (int i = 0; i < npcModels.Count; i++) {
            mapNames[i] = npcModels[i].Name;
        }
	}

	private void onLvlChanged() {
		recreateNode();
	}

	private void onNameChanged() {
		this.bigMapGraphNode.getBigMapNodeInfo().playerName = playerName;
		recreateNode();
	}

	private void onAreaChanged() {
		this.bigMapGraphNode.getBigMapNodeInfo().area = area;
		recreateNode();
	}

	private void onNodeImgSelectedChanged() {
		recreateNode();
	}

	/// <summary>
	/// Removing and re-adding the node applies its current info. The level and name are then set on
	/// the new node.
	/// </summary>
	private void recreateNode() {
		BigMapNodeInfo bigMapNodeInfo = this.bigMapGraphNode.getBigMapNodeInfo();
		Singleton<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeInfo.ID);
		this.bigMapGraphNode = Singleton<BigMap>.Instance.createAndAddBigMapNode(bigMapNodeInfo);
		this.bigMapGraphNode.setLevel(int.Parse(levelXPStr));
		this.bigMapGraphNode.setName(playerName);
	}
}
