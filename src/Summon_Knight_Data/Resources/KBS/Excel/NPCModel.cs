/*
 * Holds rows that point at level files and resolves a few fixed rows by name: the big map, its
 * tiles, the main player base, an empty base and the starting tutorial. A debug helper reads saved
 * battle maps and adds them to the inherited Name index so that name lookups can reach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCModel : BaseModel<NPCModel>
{
    /// <summary>
    /// Row names of the special maps; each paired getter returns either the row or its LevelFile.
    /// </summary>
    private const string BIG_MAP_NAME = "bigmap";
    private const string MAIN_PLAYER_NAME = "main_player";
    private const string BIGM_MAP_TILES_NAME = "bigmaptiles";
    private const string EMPTY_BASE_NAME = "empty";
    private const string STARTING_TUTORIAL = "starting_tutorial";

    public string Name;
    public string TID;
    public string LevelFile;
    public string BaseLevelFile;
    public string Loot;
    public int ExpLevel;

    public NPCModel() {}

    #region MapLevels


    public static NPCModel getBigMap() {
        return FindByName(BIG_MAP_NAME);
    }

    public static string getBigMapLevelFile() {
        return getBigMap().LevelFile;
    }

    public static NPCModel getMainPlayerBase() {
        return FindByName(MAIN_PLAYER_NAME);
    }

    public static string getMainPlayerLevelFile() {
        return getMainPlayerBase().LevelFile;
    }

    public static NPCModel getBigMapTiles() {
        return FindByName(BIGM_MAP_TILES_NAME);
    }

    public static string getBigMapTilesLevelFile() {
        return getBigMapTiles().LevelFile;
    }

    public static NPCModel getEmptyBase() {
        return FindByName(EMPTY_BASE_NAME);
    }

    public static string getEmptyBaseFile() {
        return getEmptyBase().LevelFile;
    }

    public static NPCModel getStartingTutorial() {
        return FindByName(STARTING_TUTORIAL);
    }

    public static string getStartingTutorialFile() {
        return getStartingTutorial().LevelFile;
    }

    /// <summary>
    /// Makes an ordinal comparison with the empty base name; a null mapName gives false.
    /// </summary>
    public static bool isEmptyMapBase(string mapName) {
        return EMPTY_BASE_NAME.Equals(mapName);
    }
    #endregion

    /// <summary>
    /// Each map read is wrapped in a one-element list under its Name, and a name already in the
    /// index is left as it is. Any exception is logged, not thrown.
    /// </summary>
    public static void loadMapsFromRecentFolderDEBUG()
    {
        try {
            IList<NPCModel> models = SaveLoadBattleMapsHelper.readBattleMaps();
            for(int i = 0; i < models.Count; i++) {
                List<NPCModel> projectToList = new List<NPCModel>();
                projectToList.Add(models[i]);
                if(!cacheSeqLevels["Name"].ContainsKey(models[i].Name))
                    cacheSeqLevels["Name"].Add(models[i].Name, projectToList);
            }
        } catch(Exception e) {
            Debug.Log("Mobile can't handle load recently maps! " + e.ToString());
        }
    }

}
