using UnityEngine;

public static class StreamingAssetsPaths
{

    //This is for the editor preferably
    //... When using WWW to download this path, the "Assets" need to be removed
    public const string ReplayFolderPathWithAssets = "Assets/StreamingAssets/replays/";
    public const string BaseFolderPathWithAssets = "Assets/StreamingAssets/level/base/";
    public const string BigMapsFolderPath = "/level/bigmap/";
    public const string LevelFolderPath = "/level/";
    public const string GamestatesFolderPath = "level/gamestates/";
    public const string GamestatesFolderPathWithAssets = "Assets/StreamingAssets/level/gamestates/";
    public const string ConfigFilePath = "config.txt";
    public const string ReplaysFolderPath = "/replays/";
    public const string DefaultMapFolderPath = "/level/defaultMap/";
    public const string BigMapGraphNodesWindInfoFolderPath = "/BigMapGraphNodesWindInfo/";
    public const string EventLogFilePath = "Assets/StreamingAssets/event_log/log.csv";
    public const string PlayersFolderPath = "/Players/";
    //this path should be used when loading levels with bytes - local or from the web . Didn't want to change all the path's in all the build's 
    public const string BattleMapsFilename = "/Levels/BattleMaps/battle_maps.json";
}
