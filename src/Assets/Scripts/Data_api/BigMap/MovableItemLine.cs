/*
 * Draws the scrolling line under a move. init stretches a quad between origin and destination and
 * colours it for the main player or for others. update then scrolls the texture along the line.
 * init must run before update, because update writes to the material that init stores.
 */
using UnityEngine;

public class MovableItemLine : MonoBehaviour
{
    private const float MOVABLE_ITEM_LINE_SPEED = -1.2f;
    private const float STEPS_X_UNITY_UNIT = 2f;
    
    private Material mat;
    private float texOffset;

    /// <summary>
    /// Example: with a distance of 3 the quad's X scale is 3 and the texture repeats 6 times, two
    /// steps per unit. The negative scale flips the texture along the line. The position is the
    /// midpoint of the two world positions.
    /// </summary>
    public void init(MovableItem item) {
        BigMapMoveInfo moveInfo = item.getMoveInfo();
        float distance = moveInfo.origin.distance(moveInfo.dest, 1f);
        Vector2 dir = moveInfo.origin.dir(moveInfo.dest);
        Vector2 wpos_orig = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Vector2 wpos_dest = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        CSTransform.setLocalScaleX(transform, distance);
        CSTransform.setRotationZ(transform, -dir);
        CSTransform.setPosition(transform, wpos_orig + (wpos_dest - wpos_orig) / 2f);

        Renderer renderer = GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material instance, so the colour and
        // scrolling here affect only this line.
        mat = renderer.material;
        bool isMainPlayer = moveInfo.playerID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Color ringcolor = isMainPlayer ? 
            BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString(), 1).getColor() : 
            BaseModel<BigMapNodeLevelColorModel>.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString(), 1).getColor();

        renderer.material.EnableKeyword ("_EMISSION");
        renderer.material.color = ringcolor;
        renderer.sortingOrder = 75;
        renderer.sortingLayerName = "Items";

        mat.mainTextureScale = new Vector2(distance * -(STEPS_X_UNITY_UNIT), 1f);
    }
    
    Vector2 tmp = new Vector2(0f, 0f);
    /// <summary>
    /// Offset X decreases by 1.2 per second of dt and is never wrapped, so it keeps growing in
    /// magnitude for as long as the line lives.
    /// </summary>
    public void update(float dt) {
        tmp.x += MOVABLE_ITEM_LINE_SPEED * dt;
        mat.mainTextureOffset = tmp;
    }
}
