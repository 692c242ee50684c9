/*
 * Loads every JSON file in the big map folder under streaming assets into cellID. Each entry is
 * keyed by the file name without its extension and holds the file's text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace GarnoVik.Game
{
    public class BigMapReadAll
    {
        const string BIG_MAP_DIR = "level/bigmap";

        public Dictionary<string, string> cellID = new Dictionary<string, string>();

        public BigMapReadAll()
        {
            FileInfo[] files = InputOutputString.getDirFiles(Application.streamingAssetsPath + "/" + BIG_MAP_DIR);
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Extension == ".json")
                {
                    // Files are listed by their full streaming-assets path but read through the
                    // relative folder path.
                    cellID[Path.GetFileNameWithoutExtension(files[i].Name)] = InputOutputString.readFile(BIG_MAP_DIR + "/" + files[i].Name);
                }
            }
        }
    }
}
