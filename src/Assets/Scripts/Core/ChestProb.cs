/*
 * Picks a random item for a chest. A weighted draw over the chest's four probabilities chooses a
 * quality tier. The item table is then filtered by the chest's category, that tier and its
 * inclusive level range. When the chosen tier has no match, lower tiers are tried in turn down to
 * normal, and null is returned only if none match.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestProb
{
    /// <summary>
    /// The order must match the probability arguments in getBestItemModel, because chooseQuality
    /// returns an index into this array.
    /// </summary>
    private static readonly string[] QUALITIES = { ItemModel.NORMAL, ItemModel.RARE, ItemModel.EPIC, ItemModel.LEGENDARY };

    public ItemModel getBestItemModel(ChestModel chestModel)
    {
        int quality = chooseQuality(chestModel.ChoosenNormalItemProbability, chestModel.ChoosenRareItemProbability,
            chestModel.ChoosenEpicItemProbability, chestModel.ChoosenLegendaryItemProbability);

        List<ItemModel> candidates = new List<ItemModel>();
        // Falls back one tier per pass: a roll of EPIC with no epic candidates tries RARE, then
        // NORMAL.
        for (; quality >= 0 && candidates.Count == 0; quality--)
        {
            candidates = getItemModels(chestModel, QUALITIES[quality]);
        }
        if (candidates.Count == 0)
        {
            return null;
        }
        return candidates[Random.Range(0, candidates.Count)];
    }

    /// <summary>
    /// Weighted pick over cumulative ranges. With weights 50,30,15,5 and a draw of 85, subtracting
    /// 50 and 30 leaves 5, which is below 15, so index 2 is returned. If every weight is zero, the
    /// result is 0.
    /// </summary>
    private int chooseQuality(params int[] probabilities)
    {
        int total = 0;
        for (int i = 0; i < probabilities.Length; i++)
        {
            total += probabilities[i];
        }

        int value = Random.Range(0, total);
        for (int i = 0; i < probabilities.Length; i++)
        {
            if (value < probabilities[i])
            {
                return i;
            }
            value -= probabilities[i];
        }
        return 0;
    }

    private List<ItemModel> getItemModels(ChestModel chestModel, string quality)
    {
        List<ItemModel> models = new List<ItemModel>();
        List<ItemModel> rows = BaseModel<ItemModel>.FindAllByProperty("ItemCategory", chestModel.ItemCategory);
        for (int i = 0; i < rows.Count; i++)
        {
            ItemModel m = rows[i];
            // Skips invalid rows and items that contain another item.
            if (m.Valid && !m.ContainsItem && m.Type == quality
                && m.Level >= chestModel.MinItemLevel && m.Level <= chestModel.MaxItemLevel)
            {
                models.Add(m);
            }
        }
        return models;
    }
}
