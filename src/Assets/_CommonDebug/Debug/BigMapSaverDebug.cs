/*
 * Rewrites every big-map sector cell file under level/bigmap, one per sector index. Each method
 * loops over column count times row count indices, reads the cell file synchronously and writes
 * JSON back through InputOutputString. saveEmpty resets every cell to an empty open sector, save
 * stores the cell state JSONManager returns after loading its nodes, and
 * closeSectorsWith0NodesAndSave retypes cells without nodes as closed sectors.
 */
using UnityEngine;


public class BigMapSaverDebug
{
    const string bm_cell_id = "bm_cell_id";
    /// <summary>
    /// Cell template {"i":"&lt;id&gt;","t":"&lt;type&gt;","n":[]}: id, type and an empty node
    /// array, with the placeholders replaced per cell.
    /// </summary>
    string cellEx = @"{" + '"' + "i" + '"' + ":" + '"' + LBLId + '"' + "," + '"' + "t" + '"' + ":" + '"' + LBLtype + '"' + "," + '"' + "n" + '"' + ":[]}";
    const string LBLId = "<id>";
    const string LBLtype = "<type>";

    public BigMapSaverDebug()
    {

    }

    public void saveEmpty()
    {
        // The loop count is the product of these two constants, so it is 0 while either is 0; the
        // big map file is loaded before looping in that case.
        if (Constants.BIG_MAP_SECTOR_TILES_PER_COL == 0 ||
            Constants.BIG_MAP_SECTOR_TILES_PER_ROW == 0)
        {
            new BigMapTilesLoader().loadBigMapFile();
        }

        for (int i = 0; i < Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW; i++)
        {
            // For i = 7 this gives "/level/bigmap/bm_cell_id00007.json"; Substring(1) drops the
            // leading slash for the read path, while saveFile gets the full name.
            string completeFileName = "/level/bigmap/" + bm_cell_id + i.ToString("00000") + ".json";

            string path = InputOutputString.getConcatPath(completeFileName.Substring(1));
            WWW reader = new WWW(path);
            // Busy-waits on the request, blocking this thread until the read completes.
            while (!reader.isDone)
            {
            }
            string jsonContent = reader.text;
            // The text just read is discarded; every cell becomes the template with
            // TID_OPEN_SECTOR_01.
            jsonContent = cellEx.Replace(LBLId, i.ToString()).Replace(LBLtype, TID.TID_OPEN_SECTOR_01.ToStringAsInt());
            InputOutputString.saveFile(completeFileName, jsonContent);
        }
    }

    public void save()
    {
        for (int i = 0; i < Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW; i++)
        {

            string completeFileName = "/level/bigmap/" + bm_cell_id + i.ToString("00000") + ".json";
            string path = InputOutputString.getConcatPath(completeFileName.Substring(1));
            WWW reader = new WWW(path);
            while (!reader.isDone)
            {
            }
            string jsonContent = reader.text;

            // Content containing "could", or empty content, counts as a missing cell and is
            // replaced by an open-sector template.
            if (jsonContent.Contains("could") || string.IsNullOrEmpty(jsonContent))
            {
                BigMapSectorModel sectorModel = BigMapSectorModel.getByTID(TID.TID_OPEN_SECTOR_01, 1);
                jsonContent = cellEx.Replace(LBLId, i.ToString());
                jsonContent = jsonContent.Replace(LBLtype, sectorModel.TID.ToStringAsInt());
                Debug.Log(jsonContent);
            }

            SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(jsonContent).AsObject;
            // Loads all nodes of the cell (0 to the "n" count), then saves the state returned for
            // its "i" id instead of the parsed JSON.
            Singleton<JSONManager>.Instance.loadBigMapNodes(json, 0, json["n"].Count);
            json = Singleton<JSONManager>.Instance.getBigMapCellIDState(json["i"].AsInt);
            InputOutputString.saveFile(completeFileName, json.ToString());
        }
    }

    public void closeSectorsWith0NodesAndSave()
    {
        for (int i = 0; i < Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW; i++)
        {

            string completeFileName = "/level/bigmap/" + bm_cell_id + i.ToString("00000") + ".json";
            string path = InputOutputString.getConcatPath(completeFileName.Substring(1));
            WWW reader = new WWW(path);
            while (!reader.isDone)
            {
            }
            string jsonContent = reader.text;

            if (jsonContent.Contains("could") || string.IsNullOrEmpty(jsonContent))
            {
                BigMapSectorModel sectorModel = BigMapSectorModel.getByTID(TID.TID_OPEN_SECTOR_01, 1);
                jsonContent = cellEx.Replace(LBLId, i.ToString());
                jsonContent = jsonContent.Replace(LBLtype, sectorModel.TID.ToStringAsInt());
                Debug.Log(jsonContent);
            }

            SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(jsonContent).AsObject;

            // Only cells with an empty node array get the closed type; others are written back
            // re-serialized.
            if (json["n"].Count == 0)
            {
                BigMapSectorModel modelClosed = BigMapSectorModel.getByTID(TID.TID_CLOSED_SECTOR_01, 1);
                json["t"] = modelClosed.TID.ToStringAsInt();
            }
            InputOutputString.saveFile(completeFileName, json.ToString());
        }
    }
}
