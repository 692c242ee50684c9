/*
 * Keeps the labels, badges, ring and status sprites of one big-map node in step with its
 * BigMapGraphNode by subscribing to the node's change events and redrawing child objects it finds
 * by name under this transform. init must run after bigGraphNode is assigned: it subscribes once,
 * then calls the handlers with the node's current BigMapNodeInfo so the view is correct before any
 * event fires. Quest-guy nodes only get selection and countdown updates, while other nodes get
 * name, level, tile, ring, timers, capture and online state. Several handlers recolour or re-show
 * the same NameText, so the last call in a sequence decides its final state.
 */
using System;
using UnityEngine;
using TMPro;
using Cocos2D;

public class BigMapGraphNodeGUI:MonoBehaviour
{
    /// <summary>
    /// Must be set before init; the handlers read the current info through it rather than relying
    /// on event arguments alone.
    /// </summary>
    public BigMapGraphNode bigGraphNode;
    /// <summary>
    /// oldSel remembers the previous selection so the deselect cleanup runs only after a
    /// selected-to-unselected change; registered stops repeated init calls from subscribing the
    /// handlers twice.
    /// </summary>
    private bool oldSel = false, registered = false;
    /// <summary>
    /// Action tags: 1 marks the endless tint loop on the SpriteRenderer and 2 the scale bounce on
    /// the sprite transform, so deselection can remove exactly those actions.
    /// </summary>
    private static readonly byte[] tags = { 1, 2};
    public void init()
    {
        // Subscription happens once, but the refresh below runs on every init, so init can be
        // called again to redraw from the current info.
        if (!registered)
        {
            if (bigGraphNode.getBigMapNodeInfo().model.isQuestGuy())
            {
                bigGraphNode.OnNodeSelectedChanged += onSelectedChangedHandler;
                bigGraphNode.OnNodeTimeChanged += onTimeChanged;
            }
            else
            {
                bigGraphNode.OnNodeNameChanged += onNameChangedHandler;
                bigGraphNode.OnNodeTileChanged += onTileChangedHandler;
                bigGraphNode.OnNodeLevelChanged += onLevelChangedHandler;
                bigGraphNode.OnNodeSelectedChanged += onSelectedChangedHandler;
                bigGraphNode.OnNodeOnlineChanged += onNodeOnlineChanged;
                bigGraphNode.OnShieldTimeChanged += onShieldTimeChanged;
                bigGraphNode.OnDeadTimeChanged += onDeadTimeChanged;
                bigGraphNode.OnFireTimeChanged += onFireTimeChanged;
                bigGraphNode.OnUnderAttackTimeChanged += onUnderAttackTimeChanged;
                bigGraphNode.OnNodeCapturedChanged += onNodeCapturedChanged;
                bigGraphNode.OnNodeTargetedByTargetSys += onNodeTargetedByTargetSys;
            }
            registered = true;
        }
        // Pushes the current state through the same handlers the events use; quest guys skip this
        // and only get the selection refresh below.
        BigMapNodeInfo bminode = bigGraphNode.getBigMapNodeInfo();
        if (bminode.model.isQuestGuy())
        {
        }
        else
        {
            onNameChangedHandler(bminode.playerName);
            onLevelChangedHandler(bminode.model.Level);
            onNodeOnlineChanged(bminode.online);
            onNodeCapturedChanged(bminode.capturedId);
            onNodeTargetedByTargetSys(bigGraphNode.isQuestBadgeTarget());
            onTileChangedHandler(bminode.cell);
            onShieldTimeChanged(bminode.shieldCompleteTime);
            onDeadTimeChanged(bminode.deadCompleteTime);
            onFireTimeChanged(bminode.fireCompleteTime);
            onUnderAttackTimeChanged(bminode.underAttack);
            // The ring has no event of its own here; it is refreshed at init and whenever the
            // capture state changes.
            onRingChangedHandler();
        }
        // Runs last for all nodes so that name and tile visibility reflect selection after the
        // other handlers have changed them.
        onSelectedChangedHandler(bigGraphNode.isSelected());
    }
    /// <summary>
    /// While the node is captured, the shown text is the captor's name in parentheses instead of
    /// newName; the label is shown if the model asks for names or the node is captured.
    /// </summary>
    private void onNameChangedHandler(string newName)
    {
        var bminode = bigGraphNode.getBigMapNodeInfo();
        string nname = newName;
        string capturedId = bigGraphNode.getBigMapNodeInfo().capturedId;
        var bcaptured = !string.IsNullOrEmpty(capturedId);
        if (bcaptured)
        {
            nname = "(" + bigGraphNode.getBigMapNodeInfo().capturedName + ")";
        }
        bool modelWantToShowName = bminode.model.ShowName || bcaptured;
        Transform num = transform.Search("NameText");
        num.GetComponent<TextMeshProUGUI>().text = nname;
        // The colour handler also sets NameText visibility, so the visibility call after it is the
        // one that sticks.
        onColorNameChangedHandler();
        SwapVisibilityHelper.setVisibleRecursive(num, modelWantToShowName);
    }

    /// <summary>
    /// Picks the name colour in priority order: the main player's own base uses the main title
    /// colour; a captured node uses the main colour if the main player is the captor and the
    /// other-player colour if not; an uncaptured node whose model shows names gets the other-player
    /// colour when it is PvE, PvP or a quest guy and white otherwise; anything else stays white.
    /// </summary>
    private void onColorNameChangedHandler()
    {
        Color nnameColor = Color.white;
        BigMapNodeInfo bminode = bigGraphNode.getBigMapNodeInfo();
        bool baseNodeOwned = bminode.ID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        bool bcaptured = !string.IsNullOrEmpty(bigGraphNode.getBigMapNodeInfo().capturedId);
        var bintermediateOwned = !string.IsNullOrEmpty(bminode.capturedId);
        bool badgeVisible = baseNodeOwned || bintermediateOwned;
        if (baseNodeOwned)
        {
            var level = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_TITLE_COLOR.ToString());
            nnameColor = level.getColor();
        }
        else if (bcaptured && bigGraphNode.getBigMapNodeInfo().capturedId != null)
        {
            bool isOurIntermediateCaptured = bigGraphNode.getBigMapNodeInfo().capturedId.Equals(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
            if (isOurIntermediateCaptured)
            {
                var level = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_TITLE_COLOR.ToString());
                nnameColor = level.getColor();
            }
            else
            {
                var level = BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_TITLE_COLOR.ToString());
                nnameColor = level.getColor();
            }
        }
        else if (bminode.model.ShowName)
        {
            
            bool shouldBeRed = bminode.model.isPVE() || bminode.model.isQuestGuy() || bminode.model.isPVP();
            if (shouldBeRed)
            {
                var level = BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_TITLE_COLOR.ToString());
                nnameColor = level.getColor();
            }
            else
            {
                nnameColor = Color.white;
            }
        }
        Transform num = transform.Search("NameText");
        // Visible only for the own base or a captured node; callers that need a different
        // visibility set it after this call.
        SwapVisibilityHelper.setVisibleRecursive(num, badgeVisible);
        num.GetComponent<TextMeshProUGUI>().color = nnameColor;
    }

    /// <summary>
    /// The text is only rewritten when the level is shown; otherwise the text and LevelSprite are
    /// hidden together.
    /// </summary>
    private void onLevelChangedHandler(int level)
    {
        bool modelWantToShowLevel = bigGraphNode.getBigMapNodeInfo().model.ShowLevel;
        var p = transform.Search("LevelText");
        if (modelWantToShowLevel)
        {
            p.GetComponent<TextMeshPro>().text = level.ToString();
            onLevelColorChangedHandler();
        }
        SwapVisibilityHelper.setVisibleRecursive(p,modelWantToShowLevel);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("LevelSprite"), modelWantToShowLevel);
    }

    /// <summary>
    /// The own base gets a fixed colour; other nodes take a colour from the level gap, for example
    /// node level 12 against player level 10 gives diff 2 for getLevelBadgeColor, and stay white
    /// when the model hides the level.
    /// </summary>
    private void onLevelColorChangedHandler()
    {
        Color lvlColor = Color.white;
        BigMapNodeInfo bminode = bigGraphNode.getBigMapNodeInfo();
        bool baseNodeOwned = bminode.ID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        if (baseNodeOwned)
        {
            var level = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_LEVEL_COLOR.ToString());
            lvlColor = level.getColor();
        }
        else
        {
            var modelLevel = bminode.model.Level;
            var level = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            var diff = modelLevel - level;
            if (bminode.model.ShowLevel)
            {
                lvlColor = BigMapNodeLevelColorModel.getLevelBadgeColor(diff);
            }
        }
        var p = transform.Search<TextMeshPro>("LevelText");
        p.color = lvlColor;
    }

    /// <summary>
    /// Name text shows when selected on a non-quest node, and always for PvP or captured nodes;
    /// tile text shows only when selected on a non-quest node. The status line is refreshed because
    /// the under-attack text depends on selection.
    /// </summary>
    private void onSelectedChangedHandler(bool selected)
    {
        Transform name = transform.Search("NameText");
        Transform tile = transform.Search("TileText");
        var capturedId = bigGraphNode.getBigMapNodeInfo().capturedId;
        var bcaptured = !string.IsNullOrEmpty(capturedId);
        var showNameTxt = selected && !bigGraphNode.getBigMapNodeInfo().model.isQuestGuy();
        showNameTxt |= bigGraphNode.getBigMapNodeInfo().model.isPVP() || bcaptured;
        var showTileTxt = selected && !bigGraphNode.getBigMapNodeInfo().model.isQuestGuy();
        SwapVisibilityHelper.setVisibleRecursive(name, showNameTxt);
        SwapVisibilityHelper.setVisibleRecursive(tile, showTileTxt);
        setupOnlineOrUnderAttack(bigGraphNode.getBigMapNodeInfo().underAttack, bigGraphNode.getBigMapNodeInfo().online);
        var sprite = transform.FindChild("Sprite");
        var spriteR = sprite.GetComponent<SpriteRenderer>();

        // On selection the sprite hops up 0.08 and back in 0.1s each way, bounces in scale by 1.08
        // and back, and pulses its tint between 40% grey and white every 0.7s for as long as the
        // repeat action lives.
        if (selected)
        {
            var action1 = new CCMoveBy(0.1f, new Vector2(0, .08f));
            var action2 = action1.Reverse();

            var sequence = new CCSequence(action1, action2);
            // The hop is untagged and is not removed on deselect; it ends on its own after its two
            // steps.
            CCActionManager.Instance.AddAction(sequence, sprite, false);

            var tintTO = new CCTintTo(.7f, .4f, .4f, .4f);
            var tintONTO = new CCTintTo(.7f, 1, 1, 1);
            var sequenceTint = new CCSequence(tintTO, tintONTO);

            var repeatRed = new CCRepeatForever(sequenceTint);
            repeatRed.Tag = tags[0];

            CCActionManager.Instance.AddAction(repeatRed, spriteR, false);

            var actionScale1 = new CCScaleBy(0.1f, 1.08f);
            var actionScale2 = actionScale1.Reverse();
            var sequence1 = new CCSequence(actionScale1, actionScale2);
            sequence1.Tag = tags[1];
            CCActionManager.Instance.AddAction(sequence1, sprite, false);
        }
        else if (oldSel)
        {
            // Removes the tagged tint loop and scale bounce, then resets colour and scale because
            // removal can stop an action midway.
            CCActionManager.Instance.RemoveActionByTag(tags[0], spriteR);
            CCActionManager.Instance.RemoveActionByTag(tags[1], sprite);
            spriteR.color = new Color(1, 1, 1);
            sprite.setLocalScaleXY(1);
        }
        // Updated on every call so a second deselect in a row does no cleanup.
        oldSel = selected;
    }

    /// <summary>
    /// The ring is enabled only for the own base or a captured node. Capture is checked before
    /// ownership, so a captured node's colour depends only on whether the main player is the
    /// captor, and an uncaptured own base gets the main colour.
    /// </summary>
    private void onRingChangedHandler()
    {
        Color color = Color.white;
        BigMapNodeInfo bminode = bigGraphNode.getBigMapNodeInfo();
        bool baseNodeOwned = bminode.ID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        var bcaptured = !string.IsNullOrEmpty(bminode.capturedId);
        bool showCapturedUi =  baseNodeOwned||bcaptured;
        var p = transform.Search<SpriteRenderer>("RingSprite");

        if (showCapturedUi)
        {
            if (bcaptured)
            {
                bool isOurIntermediateCaptured = bigGraphNode.getBigMapNodeInfo().capturedId.Equals(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
                if (isOurIntermediateCaptured)
                {
                    var level = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString());
                    color = level.getColor();
                }
                else
                {
                    var level = BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString());
                    color = level.getColor();
                }
            }
            else
            {

                var level = BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString());
                color = level.getColor();
            }
            p.color = color;
        }

        // Disabling the renderer keeps the last colour for the next time the ring shows.
        p.enabled = showCapturedUi;
    }

    private void onTileChangedHandler(Point newTile)
    {
        Transform tile = transform.Search("TileText");
        // Formats the cell as "(x,y)", for example cell 12,34 becomes "(12,34)"; the builder grows
        // past its initial capacity of 5 as needed.
        var tileStr = new System.Text.StringBuilder(5).Append("(").Append(newTile.x).Append(",").Append(newTile.y).Append(")").ToString();
        tile.GetComponent<TextMeshPro>().text = tileStr;
    }

    private void onNodeTargetedByTargetSys(bool visible)
    {
        Transform target = transform.Search("QuestBadge");
        var botB = target.GetComponent<NotificationBadge>();
        botB.setVisible(visible);
    }

    /// <summary>
    /// prop is the online time value; it is passed on together with the stored under-attack value.
    /// </summary>
    private void onNodeOnlineChanged(double prop)
    {
        setupOnlineOrUnderAttack(bigGraphNode.getBigMapNodeInfo().underAttack, prop);
    }

    private void onShieldTimeChanged(double prop)
    {
        // Shield and fire share a base sorting order computed from the node's cell, plus 4 and 5,
        // so fire draws above shield on the same cell.
        propChanged(prop, bigGraphNode.transform.Search("ShieldSprite"),
             TileUtils.calculateLayerSortingOrder(bigGraphNode.getBigMapNodeInfo().cell, 1455) + 4);
    }

    private void onDeadTimeChanged(double prop)
    {
    }

    private void onFireTimeChanged(double prop)
    {
        propChanged(prop, bigGraphNode.transform.Search("FireSprite"),
            TileUtils.calculateLayerSortingOrder(bigGraphNode.getBigMapNodeInfo().cell, 1455) + 5);
    }

    private void onNodeCapturedChanged(string capturedId)
    {
        // The argument is not used; ring and name are rebuilt from the stored info, which already
        // holds the new capture state.
        onRingChangedHandler();
        onNameChangedHandler(bigGraphNode.getBigMapNodeInfo().playerName);
    }

    /// <summary>
    /// prop is a completion time handed to GlobalTimePlanner; the sprite shows while time remains,
    /// so 30 seconds left shows it and 0 hides it. The sorting order is only set when the sprite is
    /// about to be shown.
    /// </summary>
    private void propChanged(double prop, Transform tempT, int sortingOrder)
    {
        double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(prop);
        if (remaining > 0)
        {
            tempT.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        }
        SwapVisibilityHelper.setVisibleRecursive(tempT, remaining > 0);
    }

    private void onUnderAttackTimeChanged(double prop)
    {
        setupOnlineOrUnderAttack(prop, bigGraphNode.getBigMapNodeInfo().online);
    }


    /// <summary>
    /// Drives the single status text: under attack takes priority but only while the node is
    /// selected, then online while its time has not completed; otherwise the text is disabled.
    /// Quest guys never touch it.
    /// </summary>
    private void setupOnlineOrUnderAttack(double underAttackCt, double onlineCt)
    {
        if (bigGraphNode.getBigMapNodeInfo().model.isQuestGuy())
        {
            return;
        }
        TextMeshProUGUI qtext = bigGraphNode.transform.Search("OnlineUnderAttackText").GetComponent<TextMeshProUGUI>();
        bool showUnderAttack = bigGraphNode.isSelected() && !SingletonEntity<GlobalTimePlanner>.Instance.isComplete(underAttackCt);
        if (showUnderAttack)
        {
            qtext.enabled = true;
            qtext.text = "Under Attack";
            qtext.color = BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString()).getColor();
        }
        else if (!SingletonEntity<GlobalTimePlanner>.Instance.isComplete(onlineCt))
        {
            qtext.enabled = true;
            qtext.text = "Online";
            qtext.color = new Color(5.0f / 255, 244.0f / 255, 5.0f / 255);
        }
        else
        {
            qtext.enabled = false;
        }
    }

    /// <summary>
    /// Only quest-guy nodes subscribe to this; remaining is formatted into NextAvaliableTime.
    /// </summary>
    private void onTimeChanged(double remaining)
    {
        transform.Search("NextAvaliableTime").GetComponent<TextMeshProUGUI>().text = TimeUtils.getTimeString(remaining, false, 2);
    }

    /// <summary>
    /// Detaches the handlers from the BigMapGraphNode found on this same GameObject.
    /// </summary>
    void OnDestroy()
    {
        BigMapGraphNode node = GetComponent<BigMapGraphNode>();
        node.OnNodeNameChanged -= onNameChangedHandler;
        node.OnNodeLevelChanged -= onLevelChangedHandler;
        node.OnNodeTileChanged -= onTileChangedHandler;
        node.OnNodeSelectedChanged -= onSelectedChangedHandler;
        node.OnNodeOnlineChanged -= onNodeOnlineChanged;
        node.OnShieldTimeChanged -= onShieldTimeChanged;
        node.OnDeadTimeChanged -= onDeadTimeChanged;
        node.OnFireTimeChanged -= onFireTimeChanged;
        node.OnUnderAttackTimeChanged -= onUnderAttackTimeChanged;
        node.OnNodeCapturedChanged -= onNodeCapturedChanged;
        node.OnNodeTargetedByTargetSys -= onNodeTargetedByTargetSys;
    }
}
