/*
 * Keeps one timer button on screen for each march of the main player. Marches arrive when the game
 * updates' move list loads, or through static dispatchMove calls. Each button is built from one of
 * four prefabs chosen by move TID, with duplicates skipped by moveID. A new button tracks its move
 * and is parented under "BtnsContainer". destroyMarchBtn removes a button by moveID. Every add or
 * remove ends in sortAndRepresent, which sorts the list and repositions the container's children.
 */
using GarnoVik.Game;
using System.Collections.Generic;
using UnityEngine;

public class GUIMarchButtonsDispatcher : Singleton<GUIMarchButtonsDispatcher>
{
	public const int MAX_BTNS_COUNT = 3;
    GameObject resourceMarchButtonRef;
    GameObject scoutMarchButtonRef;
    GameObject armyMarchButtonRef;
    GameObject moveBaseMarchButtonRef;

    List<GUIMarchButton> guiMarchBtns;

    void Awake()
    {
        resourceMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ResourceMarchButton");
        scoutMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ScoutMarchButton");
        armyMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ArmyMarchButton");
        moveBaseMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/MoveBaseMarchButton");
        
		guiMarchBtns = new List<GUIMarchButton>(MAX_BTNS_COUNT -1);
        Client.getGameUpates().OnMovesLoaded += onMovesWhereLoaded;
        // Disabling the component leaves the OnMovesLoaded subscription above active.
        this.enabled = false;
    }

    void onMovesWhereLoaded()
    {
        IList<MovableItem>marches = Singleton<BigMap>.Instance.getMoveController().getMoves();
        for (int i = 0; i < marches.Count; i++ )
            dispatchMove(marches[i]);
    }

    public void destroyMarchBtn(GUIMarchButton btnToDestroy)
    {
        for (int i = guiMarchBtns.Count-1; i >= 0; i--)
        {
            // Matching is by moveID, and only the first match is removed. The GameObject is
            // destroyed even if no entry matched.
            if (guiMarchBtns[i].getMoveInfo().moveID == btnToDestroy.getMoveInfo().moveID)
            {
                guiMarchBtns.RemoveAt(i);
                break;
            }
        }
        // Destroying immediately detaches the child now, so the childCount read in
        // sortAndRepresent already leaves it out.
        DestroyImmediate(btnToDestroy.gameObject);
        sortAndRepresent();
        
    }

    void sortAndRepresent()
    {
        guiMarchBtns.Sort(new GUIMarchButton.CompareGUIMarchButton());

        Transform btnContainer = transform.Search("BtnsContainer");
        float containerCount = btnContainer.childCount;
        // An empty container skips layout, so the BottomLeft and TopRight markers are not looked
        // up.
        if( containerCount > 0)
        {
            Vector2 bottomLeft = transform.Search("BottomLeft").position;
            Vector2 topRight = transform.Search("TopRight").position;
            SpaceDistribution distribution = new SpaceDistribution(bottomLeft, topRight);
            
            for (int i = btnContainer.childCount - 1; i >= 0; i--)
            {
                Transform btnTransform = btnContainer.GetChild(i);
                // Each child's sibling index i picks its slot out of MAX_BTNS_COUNT. For example,
                // two buttons take slots 0 and 1 between the markers.
                Vector2 newPosition = distribution.getPos(1, 1, i, MAX_BTNS_COUNT);
                btnTransform.setPosition(newPosition);
            }
        }
    }

    GameObject getMarchBtnRef(BigMapMoveInfo bigMapMoveInfo)
    {
        GameObject goRef = null;
        switch (bigMapMoveInfo.moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                goRef = resourceMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                goRef = scoutMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                goRef = armyMarchButtonRef;
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                goRef = moveBaseMarchButtonRef;
                break;
            default:
				// An unsupported move type throws here, so createBtn stops before instantiating
				// anything.
				throw new UnityException("Not refButton(MarchBtn) Found for:  " + bigMapMoveInfo.moveTID);
        }
        return goRef;
    }

    /***************************************************/
    /*                 Externals                       */
    /***************************************************/
    
    public static void dispatchMove(MovableItem move)
    {
        // No buttons are made during the tutorial.
        if (Singleton<GameInfo>.Instance.playingTutorial == true)
            return;

        // Moves of other players, and moves marked ToBeDestroyed, get no button.
        if( move.getMoveInfo().isMainPlayer() && move.getMoveInfo().moveState != BigMapMoveInfo.MoveState.ToBeDestroyed)
            Singleton<GUIMarchButtonsDispatcher>.Instance.createBtn(move);
    }

    void createBtn(MovableItem move)
    {
        // avoid create repeated btn
        for (int i = guiMarchBtns.Count-1; i >= 0; i--)
        {
            if (guiMarchBtns[i].getMoveInfo().moveID == move.getMoveInfo().moveID)
                return;
        }

        GameObject goRef = getMarchBtnRef(move.getMoveInfo());
        GameObject go = Instantiate(goRef);
        RectTransform goRectT = go.GetComponent<RectTransform>();
        GUIMarchButton guiMarchBtn = go.GetComponent<GUIMarchButton>();
        guiMarchBtns.Add(guiMarchBtn);
        guiMarchBtn.trackMove(move);
        // The button is reparented before layout so that sortAndRepresent counts it. Its scale is
        // then reset to one.
        goRectT.SetParent(transform.Search("BtnsContainer"));
        goRectT.localScale = Vector3.one;
        sortAndRepresent();
    }
    
    void OnDestroy()
    {
        Client.getGameUpates().OnMovesLoaded -= onMovesWhereLoaded;
    }
}
