/*
 * An IMGUI window that writes the main player's game state as JSON into the recent-levels folder
 * under a map name, and can delete such files. open fills the list of big-map node rows and
 * activates the object, after which OnGUI draws the window each frame until Save or Close
 * deactivates it. With a locked name, the current scene's battle map name is shown read-only;
 * otherwise the user types one, and the debug menu is told about it after saving. The node row
 * picked in the list stays available through getBigMapNodeModelSel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GUIDebugSaveMapWin : MonoBehaviour
{
    private const int WINDOW_ID = 132516;
    private const string LEVEL_FILE_EXTENSION = ".json";

    /// <summary>
    /// Centred horizontally, 300 wide, with the top at a tenth and the height at three quarters of
    /// the screen; for example, on a 1080-pixel screen y is 108 and the height is 810.
    /// </summary>
    private Rect _windowRect = new Rect(Screen.width * 0.5f - 150, Screen.height * 2 / 20, 300, (15f * Screen.height / 20));
    private Vector2 _scrollPos;

    private bool _nameLocked;
    private string _mapName = string.Empty;

    private IList<BigMapNodeModel> _nodeModels;
    private string[] _nodeModelNames;
    /// <summary>
    /// -1 means no row is highlighted in the selection grid.
    /// </summary>
    private int _nodeModelIndx = -1;
    private BigMapNodeModel _nodeModelSel;

    public bool isOpen
    {
        get { return gameObject.activeSelf; }
    }

    public void open(bool nameLocked)
    {
        _nameLocked = nameLocked;
        _mapName = nameLocked ? Singleton<SceneManager>.Instance.getCurSceneBattleMapName() : string.Empty;

        _nodeModels = BigMapNodeModel.getAllExcelRows();
        _nodeModelNames = new string[_nodeModels.Count];
        for (int i = 0; i < _nodeModels.Count; i++)
        {
            _nodeModelNames[i] = _nodeModels[i].TID + " " + _nodeModels[i].Level;
            // Restores the highlight for a row chosen in an earlier opening, if the same model
            // object is returned again.
            if (_nodeModels[i] == _nodeModelSel)
            {
                _nodeModelIndx = i;
            }
        }

        gameObject.SetActive(true);
    }

    public void close()
    {
        gameObject.SetActive(false);
    }

    public void save()
    {
        saveAs(Singleton<SceneManager>.Instance.getCurSceneBattleMapName());
    }

    public void saveAs(string mapName)
    {
        // Creates the folder if it is missing and does nothing when it already exists.
        Directory.CreateDirectory(OthersPaths.RecentLevelFolderPathWithAssets);
        string gameState = Singleton<JSONManager>.Instance.getPlayerGameState(Singleton<DataPersistent>.Instance.getMainPlayer()).ToString();
        // Overwrites any earlier save with the same map name.
        File.WriteAllText(getLevelFile(mapName), gameState);
        // Reloads the maps from the recent folder so the new save is picked up straight away.
        NPCModel.loadMapsFromRecentFolderDEBUG();
        Debug.Log("Map saved: " + getLevelFile(mapName));
    }

    public void delete(string mapName)
    {
        string levelFile = getLevelFile(mapName);
        // A missing file is ignored without any message.
        if (File.Exists(levelFile))
        {
            File.Delete(levelFile);
            Debug.Log("Map deleted: " + levelFile);
        }
    }

    public BigMapNodeModel getBigMapNodeModelSel()
    {
        return _nodeModelSel;
    }

    private string getLevelFile(string mapName)
    {
        // Plain concatenation; for example, map "Level1" becomes the folder path followed by
        // "Level1.json".
        return OthersPaths.RecentLevelFolderPathWithAssets + mapName + LEVEL_FILE_EXTENSION;
    }

    private void OnGUI()
    {
        // GUILayout.Window returns the possibly dragged rect, and storing it back keeps the window
        // where the user moved it.
        _windowRect = GUILayout.Window(WINDOW_ID, _windowRect, saveWindowHandler, _nameLocked ? "Save Map" : "Save Map As..");
    }

    private void saveWindowHandler(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Map name:");
        if (_nameLocked)
        {
            GUILayout.Label(_mapName);
        }
        else
        {
            _mapName = GUILayout.TextField(_mapName);
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Big map node:");
        _scrollPos = GUILayout.BeginScrollView(_scrollPos, GUILayout.Height(_windowRect.height * 0.6f));
        // One column turns the grid into a vertical list; it returns the clicked index, or the
        // current one if nothing was clicked.
        _nodeModelIndx = GUILayout.SelectionGrid(_nodeModelIndx, _nodeModelNames, 1);
        GUILayout.EndScrollView();
        // The range check stops the initial -1 from indexing the list.
        if (_nodeModelIndx >= 0 && _nodeModelIndx < _nodeModels.Count)
        {
            _nodeModelSel = _nodeModels[_nodeModelIndx];
        }

        GUILayout.BeginHorizontal();
        // An empty name makes Save do nothing, so no file named only ".json" is written.
        if (GUILayout.Button("Save") && !string.IsNullOrEmpty(_mapName))
        {
            saveAs(_mapName);
            close();
            Singleton<GUIDebugMenu>.Instance.updateMapName();
            // Only a freely typed name is reported as a new save-as target; a locked name is
            // already the scene's own.
            if (!_nameLocked)
            {
                Singleton<GUIDebugMenu>.Instance.saveAsDone(_mapName);
            }
        }
        if (GUILayout.Button("Close"))
        {
            close();
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
    }
}
