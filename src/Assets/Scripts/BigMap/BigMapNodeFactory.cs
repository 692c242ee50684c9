/*
 * Creates and recycles scene objects for big-map graph nodes from three prefab pools chosen by the
 * node model. Env models use the light pool, models for which isQuestGuy is true use the QG pool,
 * and all others use the regular pool. The constructor loads the prefabs, creates pool parents
 * under the Pools object and registers the pools, so it must run before createBigMapNode or
 * recycle. New nodes are spread round-robin over the children of BigMapNodes, initialised, and
 * then given sorting orders derived from their cell.
 */
using UnityEngine;

public class BigMapNodeFactory
{
    private const float defaultStpriteLocalPosY = -0.39f;

    /// <summary>
    /// spreadCount counts every node created, and taken modulo childCount it picks the parent. For
    /// example, with 4 children the fifth node goes under child 0 again.
    /// </summary>
    private int spreadCount = 0;
    private int childCount;
    private BigMap bigMap;
    private GameObject graphNodePrefabRef;
    private GameObject graphNodeQGPrefabRef;
    private GameObject graphNodeLightPrefabRef;
    private Transform bigMapNodesT;
    private Transform bigMapNodePool;
    private Transform bigMapNodeQGPool;
    private Transform bigMapNodeLightPool;



    public BigMapNodeFactory(BigMap bigMap)
    {
        this.bigMap = bigMap;

        graphNodePrefabRef = Resources.Load("items/big_map/GraphNodePrefab") as GameObject;
        graphNodeLightPrefabRef = Resources.Load("items/big_map/GraphNodeLightPrefab") as GameObject;
        graphNodeQGPrefabRef = Resources.Load("items/big_map/GraphNodeQGPrefab") as GameObject;

        Transform pools = GameObject.Find("Pools").transform;

        bigMapNodePool = new GameObject("BigMapNodePool").transform;
        bigMapNodeLightPool = new GameObject("BigMapNodeLightPool").transform;
        bigMapNodeQGPool = new GameObject("BigMapNodeQGPool").transform;

        bigMapNodePool.SetParent(pools);
        bigMapNodeLightPool.SetParent(pools);
        bigMapNodeQGPool.SetParent(pools);

        bigMapNodesT = GameObject.Find("BigMapNodes").transform;
        // BigMapNodes needs at least one child, because createBigMapNode takes spreadCount modulo
        // this count, which is read only once here.
        childCount = bigMapNodesT.childCount;

        PoolSystem.initPrefabPool("BigMapNodePool", graphNodePrefabRef, bigMapNodePool, 0, 40);
        PoolSystem.initPrefabPool("BigMapNodeLightPool", graphNodeLightPrefabRef, bigMapNodeLightPool, 0, 16000);
        PoolSystem.initPrefabPool("BigMapNodeQGPool", graphNodeQGPrefabRef, bigMapNodeQGPool, 0, 1);



    }

    public BigMapGraphNode createBigMapNode(BigMapNodeInfo bigMapNodeInfo)
    {
        GameObject go = null;

        bool IsEnv = false;
        // The env test comes first, so a model that is both env and quest guy uses the light pool.
        // recycle checks in the same order.
        if (bigMapNodeInfo.model.isEnv())
        {
            IsEnv = true;
            go = PoolSystem.newObject("BigMapNodeLightPool");
        }
        else if (bigMapNodeInfo.model.isQuestGuy())
        {
            go = PoolSystem.newObject("BigMapNodeQGPool");
        }
        else
        {
            go = PoolSystem.newObject("BigMapNodePool");
        }

        go.transform.SetParent(bigMapNodesT.GetChild(spreadCount++ % childCount));

        BigMapGraphNode graphNode = go.GetComponent<BigMapGraphNode>();

        // Env nodes skip the quest lookup and are passed false.
        bool isTargetQuestSys = (bigMapNodeInfo.model.isEnv()) ? false : isNodeATargetOfQuestSys(bigMapNodeInfo);

        graphNode.init(bigMap, bigMapNodeInfo, isTargetQuestSys);

        // setSprite reads the node info back through graphNode.getBigMapNodeInfo, so it runs after
        // init.
        graphNode.GetComponent<BigMapGraphNodeGUI>().init();

        setSprite(go, graphNode);

        return graphNode;

    }

    private bool isNodeATargetOfQuestSys(BigMapNodeInfo bigMapNodeInfo)
    {
        QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getQuestSys();
        return questSys.isNodeATargetOfQuestSys(bigMapNodeInfo);
    }

    private void setSprite(GameObject nodeStructure, BigMapGraphNode graphNode)
    {
        Transform graphNodeGO = nodeStructure.transform;
        bool isPVP = graphNode.getBigMapNodeInfo().model.isPVP();
        bool isPVE = graphNode.getBigMapNodeInfo().model.isPVE();
        // Every sorting order is an offset from a base value computed from the node's cell, so
        // nodes layer by map position. Within a node the parts stack as ring +1, sprite +3, level
        // +7, level text +8, quest badge +9 and tile text +10.
        int bigMapPositionSortingOrder = TileUtils.calculateLayerSortingOrder(graphNode.getBigMapNodeInfo().cell, 1455);

        if (isPVP ||
            isPVE)
        {
            var tileText = graphNodeGO.Search<TMPro.TextMeshPro>("TileText");
            tileText.sortingOrder = bigMapPositionSortingOrder + 10;
            tileText.sortingLayerName = "Items";

            var levelSprite = graphNodeGO.Search<SpriteRenderer>("LevelSprite");
            levelSprite.sortingOrder = bigMapPositionSortingOrder + 7;
            Transform levelGUI = levelSprite.transform.GetChild(0);
            levelGUI.GetComponent<TMPro.TextMeshPro>().sortingOrder = bigMapPositionSortingOrder + 8;
            levelGUI.GetComponent<TMPro.TextMeshPro>().sortingLayerName = "Items";

            if (isPVP)
            {
                var ringPlayerLevel = graphNodeGO.Search<SpriteRenderer>("RingSprite");
                ringPlayerLevel.sortingOrder = bigMapPositionSortingOrder + 1;
            }

            var questBadge = graphNodeGO.Search("QuestBadge").GetComponent<SpriteRenderer>();
            questBadge.sortingOrder = bigMapPositionSortingOrder + 9;
        }

        Transform sprite = graphNodeGO.Search("Sprite");

        // The sprite's y is reset on every reuse, because a pooled object may still carry an
        // offset that the quest-guy or move-base branch below set for an earlier node.
        sprite.setLocalPosition(x: sprite.getLocalPosition().x, y: defaultStpriteLocalPosY);
        var spriteRenderer = sprite.GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = 3 + bigMapPositionSortingOrder;

        if (graphNode.getBigMapNodeInfo().model.isQuestGuy())
        {
            var tileText = graphNodeGO.Search<TMPro.TextMeshPro>("TileText");
            tileText.sortingOrder = bigMapPositionSortingOrder + 10;
            tileText.sortingLayerName = "Items";
            tileText.text = "HELOOOOOOOOOOOOOOOOOOOOOOOOOOOOO";

            sprite.setLocalPosition(x: 0f, y: spriteRenderer.transform.getLocalPosition().y + 0.1f);
        }

        // The move-base selection node shows the map tile under its cell, fetched from the big-map
        // atlas by the tile ID formatted to three digits, e.g. 7 becomes "007".
        if (graphNode.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE)
        {
            int tileId = bigMap.scrollController.getTileId(graphNode.getBigMapNodeInfo().cell.x, graphNode.getBigMapNodeInfo().cell.y);

            spriteRenderer.sprite = SpriteCache.Instance.spriteFrameByName(tileId.ToString("000"), "FullAtlas/Big_Map");
            sprite.setLocalPosition(x: 0f, y: 0f);

            var tileText = graphNodeGO.Search<TMPro.TextMeshPro>("TileText");
            tileText.sortingOrder = bigMapPositionSortingOrder + 10;
            tileText.sortingLayerName = "Items";
        }
    }

    /// <summary>
    /// The model is captured before finalize runs, and the pool is chosen with the same
    /// env-then-quest-guy order used at creation.
    /// </summary>
    public void recycle(BigMapGraphNode graphNode)
    {
        BigMapNodeModel model = graphNode.getBigMapNodeInfo().model;

        graphNode.finalize();

        if (model.isEnv())
        {
            PoolSystem.free("BigMapNodeLightPool", graphNode.gameObject);
        }
        else if (model.isQuestGuy())
        {
            PoolSystem.free("BigMapNodeQGPool", graphNode.gameObject);
        }
        else
        {
            PoolSystem.free("BigMapNodePool", graphNode.gameObject);
        }
    }
}
