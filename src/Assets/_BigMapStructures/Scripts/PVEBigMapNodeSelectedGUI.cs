/*
 * Builds the action menu shown over a selected big-map node. Awake indexes the child
 * GUIBigMapNodeButton components by their type. showInfo moves the menu to the node,
 * updateCurrentButtons picks which types apply, and showButtons lays them out in a row that curves
 * upward at the ends, animating each button out from the node. Each handler forwards the click,
 * then ignores further clicks until a timer calls enableButtons. hideButtons hides only the types
 * currently in _currentButtons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Cocos2D;

public class PVEBigMapNodeSelectedGUI : MonoBehaviour
{
    private const int MAX_TREASURES = 3;
    private PVEBigMapNodeSelected pveBigMapNodeSelected;

    /// <summary>
    /// Rebuilt on each showInfo. Its order is the left-to-right order of the buttons.
    /// </summary>
    public List<TypeButton> _currentButtons;
    private Image _backGroundButton;
    /// <summary>
    /// Filled once by loadButtons. A second child with the same type makes Dictionary.Add throw,
    /// and showing a type with no child throws KeyNotFoundException.
    /// </summary>
    private Dictionary<TypeButton, GUIBigMapNodeButton> _buttons;
    public float _distanceBetweenButtons;
    private Vector2 _buttonSize;
    public float _offsetYBase;
    public float _offsetYButton;
    public float _offsetYButtonCurve;
    /// <summary>
    /// Set by any handler and cleared only by enableButtons, so clicks before the timer fires are
    /// ignored.
    /// </summary>
    public bool _clickInSomething;
    
    
	public enum TypeButton
	{
		ATTACK = 0,
		SCOUT = 1,
		HOME = 2,
		MESSAGE = 3,
		SUPPORT = 4,
		QUEST_INFO = 5,
		MOVE_BASE = 6
	}

    private void Awake()
    {
        useGUILayout = false;
        enabled = false;
        loadButtons();
    }

    private void loadButtons()
    {
        Transform buttons = transform.Find("Buttons");
        _buttons = new Dictionary<TypeButton, GUIBigMapNodeButton>();
        GUIBigMapNodeButton lastButton = null;
        foreach (Transform child in buttons)
        {
            lastButton = child.GetComponent<GUIBigMapNodeButton>();
            _buttons.Add(lastButton.getTypeButton(), lastButton);
            // Each button starts 1000 units below and inactive, so none is seen until showButtons
            // places it.
            child.localPosition = -Vector3.up * 1000;
            lastButton.init();
            child.gameObject.SetActive(false);
        }

        _backGroundButton = transform.Find("BackGroundButton").GetComponent<Image>();
        _backGroundButton.transform.position =  -Vector3.up * 1000; 
        if (lastButton != null)
        {
            // Every button is assumed to have the same size, taken from the last child and scaled
            // by this menu's x scale. With no children, _buttonSize stays zero.
            _buttonSize = lastButton.GetComponent<RectTransform>().sizeDelta * transform.localScale.x;
        }
    }

    public void showInfo(PVEBigMapNodeSelected bigMapnodeSel) 
    {
	    pveBigMapNodeSelected = bigMapnodeSel;
	    BigMapGraphNode node = bigMapnodeSel.getNnode();
	    Transform transform = this.transform;
	    CSTransform.setPosition(transform, node.getPos());
	    updateCurrentButtons(node);
	    showButtons(node);
  	}

    /// <summary>
    /// Only the first matching check adds buttons. An own node gives HOME, and PVE or PVP gives
    /// SCOUT then ATTACK. A quest giver gives SCOUT until a quest is claimed and QUEST_INFO after
    /// that, and the move-base node gives MOVE_BASE. Anything else leaves the list empty, and
    /// showButtons shows nothing.
    /// </summary>
    public void updateCurrentButtons(BigMapGraphNode bigMapNodeSel)
    {
        _currentButtons.Clear();        
        bool isMyOwnerNode = Singleton<DataPersistent>.Instance.getMainPlayer().isPlayerNode(bigMapNodeSel.getBigMapNodeInfo().ID);
        if (isMyOwnerNode)
        {
            _currentButtons.Add(TypeButton.HOME);
        }
        else if (bigMapNodeSel.getBigMapNodeInfo().model.isPVE() || bigMapNodeSel.getBigMapNodeInfo().model.isPVP())
        {
            _currentButtons.Add(TypeButton.SCOUT);
            _currentButtons.Add(TypeButton.ATTACK);
        } else if (bigMapNodeSel.getBigMapNodeInfo().model.isQuestGuy())
        {
                if (!bigMapNodeSel.isClaimAQuest())
                {
                    _currentButtons.Add(TypeButton.SCOUT);
                }
                else if (bigMapNodeSel.isClaimAQuest())
                {
                    _currentButtons.Add(TypeButton.QUEST_INFO);
                }                
        }

        else if (bigMapNodeSel.getBigMapNodeInfo().model.TID == TID.TID_BIG_MAP_NODE_MOVE_BASE){
            _currentButtons.Add(TypeButton.MOVE_BASE);
        }
    }

    public void showButtons(BigMapGraphNode bigMapNodeSel)
    {
        if (_currentButtons.Count <= 0)
        {
            return;
        }

        Vector3 worldPos = bigMapNodeSel.getPos();
        Vector3 firstButtonPos = bigMapNodeSel.getPos();
        float centerX = firstButtonPos.x;

        _backGroundButton.gameObject.SetActive(true);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), _backGroundButton.GetComponent<Image>(), false);

        if (_currentButtons.Count != 1)
        {
            // Shifts left so the row is centred on the node. With button width 100, gap 20 and 2
            // buttons, the shift is (50 + 10 * 1) * 1 = 60; with 3 buttons it is (50 + 10 * 0.5) *
            // 2 = 110. A single button skips this and sits at the centre.
            firstButtonPos -= Vector3.right * (_buttonSize.x * 0.5f + _distanceBetweenButtons * 0.5f  * (1f / (_currentButtons.Count - 1))) * (_currentButtons.Count - 1);
        }
        _backGroundButton.transform.position = firstButtonPos;
        // Keeps the slot's world y but centres the background horizontally in its parent, then
        // lowers it by _offsetYBase.
        _backGroundButton.transform.localPosition = new Vector3(0, _backGroundButton.transform.localPosition.y, 0);
        _backGroundButton.transform.position -= Vector3.up * _offsetYBase;

        // update y new position
        float newY = firstButtonPos.y - _buttonSize.y * 0.5f;
        firstButtonPos.Set(firstButtonPos.x, newY, firstButtonPos.z);

        // Raises a slot by _offsetYButtonCurve times its distance from the centre plus
        // _offsetYButton. Outer buttons therefore sit higher, forming an arc.
        firstButtonPos += Vector3.up * _offsetYButtonCurve * (Mathf.Abs(centerX - firstButtonPos.x) + _offsetYButton);

        GUIBigMapNodeButton button;
        Vector3 worldPosButton = worldPos;
        foreach (TypeButton typeButton in _currentButtons)
        {
            button = _buttons[typeButton];
            worldPosButton = worldPos;
            button.transform.position = worldPosButton;

            // get in (0, 0)
            worldPosButton.Set(worldPosButton.x - firstButtonPos.x, worldPosButton.y - firstButtonPos.y, 0);

            // get with scale 1
            worldPosButton.Set(worldPosButton.x, worldPosButton.y, 0);
            button.show(bigMapNodeSel);
            if (button.getTypeButton() == TypeButton.SCOUT)
            {
                updateScoutButton();
            }

            if (button.getTypeButton() == TypeButton.ATTACK)
            {
                updateAttackButton();
            }

            Vector3 finalPos = firstButtonPos;
            finalPos.Set(finalPos.x, finalPos.y, finalPos.z);
            // worldPosButton is the node minus the slot, so with a lossy scale of 1 this yields
            // the slot exactly. The button moves from the node and fades in over 0.1 seconds.
            finalPos = button.transform.position - worldPosButton * button.transform.lossyScale.x;
            Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(0.1f, finalPos), button.transform, false);
            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0, 1), button.GetComponent<CanvasGroup>(), false);

            //firstButtonPos constant is only left and right, y is used local
            firstButtonPos += Vector3.right * (_buttonSize.x + _distanceBetweenButtons / (_currentButtons.Count - 1));
            firstButtonPos.Set(firstButtonPos.x, newY, firstButtonPos.z);
            firstButtonPos += Vector3.up * _offsetYButtonCurve * (Mathf.Abs(centerX - firstButtonPos.x) + _offsetYButton);
        }
    }

    private void updateScoutButton()
    {
        AvaliableUnitsForScoutSys sys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();
        if (sys.isAtMyBase())
        {
        }
    }

    private void updateAttackButton()
    {
        AvaliableUnitsForAttackSys sys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();
        if (sys.unitsSentToAttack())
        {
        }
    }

    public void hideButtons()
    {
        foreach (TypeButton typeButton in _currentButtons)
        {
            _buttons[typeButton].hide();
        }
        _backGroundButton.gameObject.SetActive(false);
        CSTransform.setPosition(transform, new Vector2(-10, -10));
    }

    public void attackHandler()
    {
        if (!_clickInSomething){
            _clickInSomething = true;
            // Registers a GlobalTimePlanner timer whose finish callback is enableButtons before
            // forwarding the click. The other handlers follow the same pattern.
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(enableButtons)), 1);
            pveBigMapNodeSelected.attackHandler();            
        }                
    }

    public void scoutHandler()
    {
        if (!_clickInSomething)
        {
            _clickInSomething = true;
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(enableButtons)), 1);
            pveBigMapNodeSelected.scoutHandler();
        }
    }

    public void questInfoHandler()
    {
        if (!_clickInSomething)
        {
            _clickInSomething = true;
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(enableButtons)), 1);
            Singleton<GUIManager>.Instance.showQuestDialog();
        }
    }

    public void moveBaseHandler()
    {        
        if (!_clickInSomething)
        {
            _clickInSomething = true;
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(enableButtons)), 1);
            pveBigMapNodeSelected.moveBaseHandler();
        }
    }

    public void goHomeHandler(GUIBigMapNodeButton button)
    {
        if (!_clickInSomething)
        {
            _clickInSomething = true;
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, new InvokeTimeFinish(new Battle(enableButtons)), 1);
            Singleton<SceneManager>.Instance.loadMainPlayerGameState();
        }
    }

    /// <summary>
    /// The only place _clickInSomething is cleared. It is called by the timers the handlers
    /// register.
    /// </summary>
    public void enableButtons()
    {
        _clickInSomething = false;
    }
}
