using System;
/// <summary>
/// Class with game data. Update here the db model about any graph node if needed.
/// </summary>
[Serializable]
public class BigMapNodeInfo
{
    public string ID;
    public Point cell;
    public string playerName;
    public string area = string.Empty;
    public double shieldCompleteTime;
    public double deadCompleteTime;
    public double fireCompleteTime;
    public double online;
    public double underAttack;
    public BigMapNodeModel model;
    public string capturedId;
    public string capturedName;
    public double freeCt;
}
