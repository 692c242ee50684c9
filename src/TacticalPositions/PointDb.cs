using System.Collections.Generic;

/**
 * Stores the normalized PointMetadata sets made by the Generator, one for each combination of owner width,
 * owner attack range and target width, and the PointProperties (the state) of the points around each target entity.
 * A normalized index is the index of the point in the BattleMap grid minus the index of the target's lower left cell.
 */
public class PointDb
{
    //target width -> owner width and range -> points
    private Dictionary<int, Dictionary<int, List<PointMetadata>>> normalizedPointMTDs;
    //target ID -> normalized index -> point properties
    private Dictionary<int, Dictionary<int, PointProperties>> pointProperties;

    public PointDb()
    {
        normalizedPointMTDs = new Dictionary<int, Dictionary<int, List<PointMetadata>>>();
        pointProperties = new Dictionary<int, Dictionary<int, PointProperties>>();
    }

    private static int ownerKey(int ownerWidth, int ownerRange)
    {
        return ownerWidth * 1000 + ownerRange;
    }

    public void saveNormalizedPointMTDs(int ownerWidth, int ownerRange, int targetWidth, List<PointMetadata> pointMTDs)
    {
        Dictionary<int, List<PointMetadata>> ownerToPointMTDs;
        if (!normalizedPointMTDs.TryGetValue(targetWidth, out ownerToPointMTDs))
        {
            ownerToPointMTDs = new Dictionary<int, List<PointMetadata>>();
            normalizedPointMTDs.Add(targetWidth, ownerToPointMTDs);
        }
        ownerToPointMTDs[ownerKey(ownerWidth, ownerRange)] = pointMTDs;
    }

    public bool containsNormalizedPointMTDs(int ownerWidth, int ownerRange, int targetWidth)
    {
        return retrieveNormalizedPointMTDs(ownerWidth, ownerRange, targetWidth) != null;
    }

    /**
     * The points where an owner of ownerWidth and ownerRange can attack a target of targetWidth, null if they weren't generated
     */
    public List<PointMetadata> retrieveNormalizedPointMTDs(int ownerWidth, int ownerRange, int targetWidth)
    {
        Dictionary<int, List<PointMetadata>> ownerToPointMTDs;
        List<PointMetadata> pointMTDs = null;
        if (normalizedPointMTDs.TryGetValue(targetWidth, out ownerToPointMTDs))
        {
            ownerToPointMTDs.TryGetValue(ownerKey(ownerWidth, ownerRange), out pointMTDs);
        }
        return pointMTDs;
    }

    /**
     * Creates the (empty) PointProperties of every point generated around a target of targetWidth
     */
    public void generatePointProperties(int targetID, int targetWidth)
    {
        Dictionary<int, PointProperties> targetPointProperties = new Dictionary<int, PointProperties>();
        Dictionary<int, List<PointMetadata>> ownerToPointMTDs;
        if (normalizedPointMTDs.TryGetValue(targetWidth, out ownerToPointMTDs))
        {
            foreach (List<PointMetadata> pointMTDs in ownerToPointMTDs.Values)
            {
                for (int i = 0; i < pointMTDs.Count; i++)
                {
                    if (!targetPointProperties.ContainsKey(pointMTDs[i].normalizedIndx))
                    {
                        targetPointProperties.Add(pointMTDs[i].normalizedIndx, new PointProperties());
                    }
                }
            }
        }
        pointProperties[targetID] = targetPointProperties;
    }

    public Dictionary<int, PointProperties> getPointProperties(int targetID)
    {
        return pointProperties[targetID];
    }

    public void clear()
    {
        normalizedPointMTDs.Clear();
        pointProperties.Clear();
    }
}
