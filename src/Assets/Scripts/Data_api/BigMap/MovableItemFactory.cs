/*
 * Builds the scene object for each big map move. It instantiates a shared movable item prefab
 * under the world GUI container and fills it with sprites chosen by the move's TID, then
 * initialises the item and its GUI. Unit moves (scout, army, base) get one animated sprite per
 * map-represented unit, laid out in rows of three across the travel direction, with a sorting
 * order worked out from row and direction. Resource moves get a single scaled cart sprite. Both
 * layouts start from a temporary GameObject that carries only a SpriteRenderer. The constructor
 * also creates the container and the pool for move lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovableItemFactory
{
    private BigMap bigMap;
    private GameObject movableItemRef;
    private Transform _transform;
    private Transform _movableItemsContainer;
    
    /// <summary>
    /// Needs a scene object named WorldGUI with a MovableItemsContainer child. A new
    /// MovableLineContainer is created under WorldGUI, and the line pool is set up with the
    /// BigMapQuadStepsLine prefab and that container as parent.
    /// </summary>
    public MovableItemFactory(BigMap bigMap)
    {
        this.bigMap = bigMap;
        movableItemRef = Resources.Load("items/big_map/BigMapMovableItem") as GameObject;
        _transform = GameObject.Find("WorldGUI").transform;
        Transform lineHolder = new GameObject("MovableLineContainer").transform;
        lineHolder.SetParent(_transform);
        _movableItemsContainer = _transform.Find("MovableItemsContainer");

        GameObject lineExampleObj = Resources.Load("items/big_map/BigMapQuadStepsLine") as GameObject;
        PoolSystem.initMovableItemLinesPrefabPool(lineExampleObj, lineHolder);
    }
    
    /// <summary>
    /// Sprites are added to the clone before init runs. MovableItemGUI learns whether this is the
    /// main player's move by comparing the move's playerID with the BigMap singleton's main player
    /// node ID. ID is passed to init unchanged.
    /// </summary>
    public MovableItem createMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID) {
        GameObject gameObject_ = GameObject.Instantiate(movableItemRef);
        gameObject_.transform.SetParent(_movableItemsContainer);
        MovableItem movableItem = gameObject_.GetComponent<MovableItem>();
        
        setSprite(gameObject_, bigMapMoveInfo, movableItem);

        movableItem.init(bigMap, bigMapMoveInfo, ID);
        bool mainPlayer = bigMapMoveInfo.playerID == Singleton<BigMap>.Instance.getMainPlayerNodeID();
        movableItem.GetComponent<MovableItemGUI>().init(mainPlayer);

        // Set after init, so this order of 2 is the last value written to the Circle child's
        // renderer.
        movableItem.transform.Search<SpriteRenderer>("Circle").sortingOrder = 2;

        return movableItem;
    }

    /// <summary>
    /// TIDs outside the four listed cases leave the item with no sprites. Each branch casts the
    /// move info to the subclass that matches its TID, so a mismatched object throws
    /// InvalidCastException.
    /// </summary>
    private void setSprite(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem) {
        switch (bigMapMoveInfo.moveTID) {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                createUnitSpritesOfMovableItem(nodeStructure, bigMapMoveInfo, movableItem);
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                // sets the reward(wood, food, gold) for big map movable items
                createResourceSpritesOfMovableItem(nodeStructure, (BigMapResourceMoveInfo) bigMapMoveInfo, movableItem);
                break;
        }
    }

    /// <summary>
    /// Places one sprite per map-represented unit in a grid of three columns. Row and column follow
    /// a running counter that continues across unit types, so mixed armies fill one shared grid.
    /// </summary>
    private void createUnitSpritesOfMovableItem(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem) {
        // Base sorting order, computed the same way in the resource layout, so unit and cart
        // sprites start from the same value.
        int zeroIndexLayerSortOrder = TileUtils.calculateLayerSortingOrder(new Point(1454, 0), 1455) + 500;
        int columns = 3;
        BigMapUnitMoveInfo bigMapUnitMoveInfo = (BigMapUnitMoveInfo) bigMapMoveInfo;
        UnitInfoController unitInfoCtrl = bigMapUnitMoveInfo.unitInfoController;
        IList<TID> unitTids = unitInfoCtrl.getTIDs();
        int totalUnitCount = unitInfoCtrl.getCount();
        int totalMapRepresentationUnits = 0;
        // An empty army keeps 0 here, which later triggers the red placeholder. A non-empty army
        // always shows at least one sprite, even if the controller reports 0 representation units.
        if (totalUnitCount > 0) {
            totalMapRepresentationUnits = unitInfoCtrl.getTotalUnitsDependingOnMapRepresentation();
            totalMapRepresentationUnits = Mathf.Max(1, totalMapRepresentationUnits);
        }
        
        // Prefab for placeholding 
        GameObject examplePref = createExamplePrefab();

        // Example: 7 representation units give nRows 2, nLastRowUnits 1 and unitOffsetTop 0.2.
        // That offset pushes the whole block forward along dir by half the number of full rows
        // times 0.2.
        int nRows = totalMapRepresentationUnits / columns;
        float unitOffsetTop = nRows / 2f * 0.2f;
        int nLastRowUnits = totalMapRepresentationUnits % columns;

        int counter = 0;
        int indxUnit = 0;

        /* Sprite's group who is below are relative to center between two nodes, and dir is relative to dest node. For that reason we need the dir and a 
        perpendicular dir. To place the sprites... */
        UnityEngine.Vector2 origin_wpos = GridExtensions.gridSpaceToWorldSpace(bigMapMoveInfo.origin, Constants.BIG_MAP_GRID_SPACE);
        UnityEngine.Vector2 dest_wpos = GridExtensions.gridSpaceToWorldSpace(bigMapMoveInfo.dest, Constants.BIG_MAP_GRID_SPACE);
        // If origin and dest are the same cell, dir is the zero vector and every sprite collapses
        // onto the item centre.
        UnityEngine.Vector2 dir = (dest_wpos - origin_wpos).normalized;
        // dir turned 90 degrees counterclockwise; the three columns spread along this axis.
        UnityEngine.Vector2 dir_perpendicular = new UnityEngine.Vector2(-dir.y, dir.x);
        UnityEngine.Vector2 padding = new UnityEngine.Vector2(0.15f, 0.21f); // ColumePadding to the left and rigth, and odd place between rows

        for (int i = 0; i < unitTids.Count; i++) {
            TID tidUnit = unitTids[i];
            int unitCount = unitInfoCtrl.getCount(tidUnit);
            // The unit model level comes from the main player's research, whichever player owns
            // the move.
            int levelResearch = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(unitTids[i]);
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tidUnit, levelResearch);
			SpriteInfo unitSpriteInfo = SpriteCache.Instance.spriteInfo("units_projectiles_carts");
            if (unitModel.UnitType == "Monster") {
                unitSpriteInfo = SpriteCache.Instance.spriteInfo("pve_monsters");
            }
            // The first frame (_0000) of the unit's attack animation is used as the initial
            // sprite. It is taken from the pve_monsters sheet for Monster units and from
            // units_projectiles_carts otherwise.
            AnimationModel animationModel = BaseModel<AnimationModel>.findByProperty("Name", unitModel.Name + "_attack", 1);
            string spriteNameStr = animationModel.ExportName;
            UnityEngine.Sprite sprite = SpriteCache.Instance.spriteFrameByName(spriteNameStr + "_0000", unitSpriteInfo.fileName);
            
            // Each sprite stands for MapRepresentation units, rounded up. For example, 25 units
            // with MapRepresentation 10 give 3 sprites.
            int nUnitsOfThisType = Mathf.CeilToInt((float) unitCount / unitModel.MapRepresentation);
            string unitName = tidUnit.ToString();
            unitName = unitName.Substring(0, 1) + unitName.Substring(1).ToLower();
            int counterUnitRespresentation = 0;
            int c = 50;
            // Creates one sprite per represented unit of this type, cloned from the template and
            // parented to the item.
            while (counterUnitRespresentation < nUnitsOfThisType || c-- < 50) {
                Transform itemSprite = GameObject.Instantiate(examplePref).transform;
                itemSprite.SetParent(nodeStructure.transform);

                // handler: creates the animation for the sprites of unit in this movable item
                movableItem.loadAnimations(unitModel, unitSpriteInfo, itemSprite);

                SpriteRenderer spriteRendererSoldier = itemSprite.GetComponent<SpriteRenderer>();
                spriteRendererSoldier.sortingLayerName = "Items";
                spriteRendererSoldier.sprite = sprite;

                // Assignation of layer order to the sprite
                int numMod = 0;
                // Column slot from the running counter: slot 0 stays centred (mod 0), slot 1 goes
                // to the minus-perpendicular side, slot 2 to the plus side.
                if (counter % columns == 1) { //mid 1
                    numMod = -1;
                }
                if (counter % columns == 0) { //top 2
                    numMod = 0;
                }
                if (counter % columns == 2) { //botton 0
                    numMod = 1;
                }
                
                // Positioning the sprite
                itemSprite.localPosition = getPosition(nRows, counter, nLastRowUnits, dir, padding, dir_perpendicular, numMod, unitOffsetTop);
                spriteRendererSoldier.sortingOrder = getSortingOrder(dir, counter, nRows, zeroIndexLayerSortOrder);

                // indxUnit counts sprites in the current row. After every third sprite nRows drops
                // by one, so it reaches 0 exactly when a partial last row begins. With 7 units,
                // the seventh sprite is placed with nRows 0.
                ++indxUnit;
                if (indxUnit == 3) {
                    indxUnit = 0;
                    nRows--;
                }

                counter++;
                counterUnitRespresentation++;
            }
            if (c <= 0) {
                Debug.LogError("!Error");
            }
            
        }
        // To visualize a units with a empty Army animation will create a soldier and paint in red.
        if (totalMapRepresentationUnits == 0) {
            putDeadSprite(nodeStructure, examplePref, movableItem, dir, padding, dir_perpendicular);
        }
        // Only the template is destroyed; the clones already made stay on the item.
        destroyExamplePrefab(examplePref);
    }
    
    /// <summary>
    /// Adds a row term and a column term to defaultOrder. orderDir is -1 when moving upward (dir.y
    /// &gt; 0) and 1 otherwise. Example: dir (0.6, -0.8), nRows 2, index 0 gives defaultOrder + 6 +
    /// 1. When dir.x &lt; 0 the column offsets are 1, 0 and 2 for slots 0, 1 and 2, instead of the
    /// (index+1)%3 values 1, 2 and 0.
    /// </summary>
    private int getSortingOrder(UnityEngine.Vector2 dir, int indxUnit, int nRows, int defaultOrder) {
        int order = defaultOrder;
        int orderDir = dir.y > 0 ? -1 : 1; // -1, wats on front of the line, and +1 if is in behind of the line.
        if (dir.x >= 0) {
            order += orderDir * nRows * 3 + (indxUnit + 1) % 3;
        } else {
            switch (indxUnit % 3) {
                case 0:
                    order += orderDir * nRows * 3 + 1;
                    break;
                case 1:
                    order += orderDir * nRows * 3;
                    break;
                case 2:
                    order += orderDir * nRows * 3 + 2;
                    break;
            }
        }
        return order;
    }

    /// <summary>
    /// Draws a level 1 footman at the item centre, tinted red at 30% alpha, with a fixed sorting
    /// order of 400. Its sheet comes from the model's ExportNameBase, not from the fixed unit sheet
    /// names. dir, padding and perpendicular are not used for placement.
    /// </summary>
    private void putDeadSprite(GameObject nodeStructure, GameObject examplePref, MovableItem movableItem, UnityEngine.Vector2 dir, UnityEngine.Vector2 padding,
                                UnityEngine.Vector2 perpendicular) {
        UnitModel footman = BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1);
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(footman.ExportNameBase);
        AnimationModel animationModel = BaseModel<AnimationModel>.findByProperty("Name", footman.Name + "_attack", 1);
        string spriteNameStr = animationModel.ExportName;
        UnityEngine.Sprite sprite = SpriteCache.Instance.spriteFrameByName(spriteNameStr + "_0000", spriteInfo.fileName);
        Transform itemSprite = GameObject.Instantiate(examplePref).transform;
        itemSprite.SetParent(nodeStructure.transform);
        movableItem.loadAnimations(footman, spriteInfo, itemSprite);
        SpriteRenderer spriteRendererSoldier = itemSprite.GetComponent<SpriteRenderer>();
        spriteRendererSoldier.sortingLayerName = "Items";
        spriteRendererSoldier.sprite = sprite;
        spriteRendererSoldier.sortingOrder = 400;
        CSSpriteRenderer.setColor(spriteRendererSoldier, new Color(1f, 0f, 0f, 0.3f));
        itemSprite.localPosition = UnityEngine.Vector2.zero;
    }

    /* InfoMove = [3 Top 4]
            x   x   x    [2]
        x   x   x   x    [1]
        x   x   x        [0]
    */
    private UnityEngine.Vector2 getPosition(int nRows, int indxUnit, int nUntisLastRow, UnityEngine.Vector2 dir, UnityEngine.Vector2 padding,
                                            UnityEngine.Vector2 perpendicular, int mod, float frontOffset) {
        // Full rows: row (index / 3) steps back along dir by padding.y (0.21). The column shifts
        // along perpendicular by 0.15 times mod, and the block moves forward by frontOffset.
        // Example: counter 4 with mod -1 and frontOffset 0.2 gives -0.01*dir - 0.15*perpendicular.
        if (nRows > 0) {
            return ((indxUnit / 3) * (-dir * padding.y)) + (perpendicular * (padding.x * mod)) + (dir * frontOffset);
        }
        // Last row who has special padding to adjust
        if (nUntisLastRow == 2) {
            if (mod == 0) {
                mod = 1;
            }
            return ((indxUnit / 3) * (-dir * padding.y)) + (perpendicular * (padding.x * mod) * 0.5f) + (dir * frontOffset);
        }
        // A last row with one sprite has slot 0, so it sits on the centre line.
        return ((indxUnit / 3) * (-dir * padding.y)) + (perpendicular * (padding.x * mod)) + (dir * frontOffset);
    }

    /// <summary>
    /// The template itself becomes the cart sprite: it is scaled to 0.6, parented to the item and
    /// kept, not cloned and destroyed.
    /// </summary>
    private void createResourceSpritesOfMovableItem(GameObject nodeStructure, BigMapResourceMoveInfo bigMapResMoveInfo, MovableItem movableItem) {
        int zeroIndexLayerSortOrder = TileUtils.calculateLayerSortingOrder(new Point(1454, 0), 1455) + 500;
        SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(bigMapResMoveInfo.cartModel.ExportNameBase);
        UnityEngine.Sprite sprite = SpriteCache.Instance.spriteFrameByName(bigMapResMoveInfo.cartModel.ExportName, spriteInfo.fileName);
        GameObject examplePref = createExamplePrefab();
        Transform itemSprite = examplePref.transform;
        CSTransform.setScale(itemSprite, 0.6f, 0.6f);
        itemSprite.SetParent(nodeStructure.transform);
        SpriteRenderer spriteRenderer = itemSprite.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingLayerName = "Items";
        spriteRenderer.sortingOrder = zeroIndexLayerSortOrder;

        UnityEngine.Vector2 dir = bigMapResMoveInfo.origin.dir(bigMapResMoveInfo.dest);
        BigMapPositionGroup group = bigMapResMoveInfo.posGroup;
        bool hasPositionGroup = group != null;
        // With a position group, the cart shifts back along the travel direction by the group's
        // offset order for this move. Without one, it sits at the item centre.
        if (hasPositionGroup) {
            float offsetOrder = group.getOffsetOrder(bigMapResMoveInfo);
            itemSprite.localPosition = -dir * offsetOrder;
        } else {
            CSTransform.setLocalPosition(itemSprite, 0f, 0f);
        }

    }

    /// <summary>
    /// A bare GameObject named Sprite with a SpriteRenderer, used as the source for sprite clones.
    /// </summary>
    private GameObject createExamplePrefab() {
        GameObject examplePref = new GameObject("Sprite");
        examplePref.AddComponent<SpriteRenderer>();
        return examplePref;
    }

    private void destroyExamplePrefab(GameObject examplePref) {
        GameObject.Destroy(examplePref);
    }
}
