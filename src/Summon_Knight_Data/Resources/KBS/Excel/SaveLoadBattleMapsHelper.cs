/*
 * Builds one level-1 NPCModel per JSON file in the recent-level folder, named after the file
 * without its extension.
 */
using System.Collections.Generic;
using System.IO;

public static class SaveLoadBattleMapsHelper
{
    private const string LEVEL_FILES = "*.json";

    public static IList<NPCModel> readBattleMaps()
    {
        // Directory.GetFiles gives no guaranteed order and throws when the folder is missing.
        string[] files = Directory.GetFiles(OthersPaths.RecentLevelFolderPathWithAssets, LEVEL_FILES);
        IList<NPCModel> models = new List<NPCModel>(files.Length);
        for (int i = 0; i < files.Length; i++)
        {
            NPCModel model = new NPCModel();
            model.Name = Path.GetFileNameWithoutExtension(files[i]);
            model.LevelFile = files[i];
            model.Level = 1;
            models.Add(model);
        }
        return models;
    }
}
