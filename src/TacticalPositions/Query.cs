using System.Collections.Generic;

/**
 * A registered question to the TacticalPositionSystem: which point around the entityTarget suits the entityRequester.
 * Its generic dictionaries hold the parameters the Generator and the Evaluator read:
 *	"attack_range_spots_from_attentionTarget" (float), the attack range of the requester
 *	"sides_from_attentionTarget" (short), the Side bits of the target where the point may be
 *	"empty_for_puppet" (bool), the point must not be obstructed for the requester
 *	"distance_from_puppet" (float), the weight of the distance to the requester
 */
public class Query
{
    public int id;
    public string name;
    public BattleMapGameEntity entityRequester;
    public BattleMapGameEntity entityTarget;
    public IDictionary<string, float> genericFloatDic;
    public IDictionary<string, bool> genericBoolDic;
    public IDictionary<string, short> genericShortDic;

    public Query(int id, string name)
    {
        this.id = id;
        this.name = name;
        genericFloatDic = new Dictionary<string, float>();
        genericBoolDic = new Dictionary<string, bool>();
        genericShortDic = new Dictionary<string, short>();
        reset();
    }

    /**
     * Back to the defaults: any side of the target, on a point empty for the requester
     */
    public void reset()
    {
        entityRequester = null;
        entityTarget = null;
        genericFloatDic.Clear();
        genericBoolDic.Clear();
        genericShortDic.Clear();
        genericBoolDic["empty_for_puppet"] = true;
        genericShortDic["sides_from_attentionTarget"] = (short)Side.all_sides;
    }
}
