/*
 * Central hub for the village and battle-map GUI. On Awake it seeds the GUI object pools,
 * subscribes to scene-load and unit-production events, and readies the shared building HUD
 * widgets. Dialogs and the shop register themselves through the setter methods; registration fills
 * _GUIElements, which later drives popup detection, closeAllGUI and openDialog. Most show methods
 * follow one pattern: hide the building buttons, show the element, then raise _somePopUpOpen. The
 * shared HUD arrays act as slot pools, where each slot is bound to one entity at a time and a null
 * entity means the slot is free.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;

/// <summary>
/// Other code reaches this class through Singleton&lt;GUIManager&gt;.Instance, the same way it
/// reaches the other managers.
/// </summary>
public class GUIManager : Singleton<GUIManager>
{
    /// <summary>
    /// These are type-name strings in the form openDialog accepts. They already contain "GUI", so
    /// openDialog passes them on unchanged.
    /// </summary>
    public static class Dialogs
    {
        public const string InfoDialog = "GUIInfoDataDialog";
        public const string UpgradeDialog = "GUIUpgradeDataDialog";
        public const string ArmyCampInfoDialog = "GUIArmyCampDataDialog";
    }

    /// <summary>
    /// Whatever is assigned in the inspector is replaced in initGUIPools, which looks the container
    /// up by its scene path.
    /// </summary>
    public Transform _poolGUIContainer;
    public GameObject _prefabInventoryItem;
    public GameObject _prefabInventoryItemActive;
    public GameObject _prefabRouletteInventoryItem;
    public GameObject _prefabChatMessage;

    /// <summary>
    /// Only each prefab's gameObject is used, as the seed for a pool, so all four must be assigned
    /// before Awake runs.
    /// </summary>
    [Header("shopPrefabs")]
    public GUIShopBuildingElement _prefabShopBuildingElemnt;
    public GUIShopResourceElement _prefabShopResourceElemnt;
    public GUIShopBillingElement _prefabShopBillingElemnt;
    public GUIShopShieldElement _prefabShopShieldElemnt;

    public CloudsController _clouds;

    /// <summary>
    /// The arrow and the construction buttons are single widgets shared by every entity. The arrays
    /// are slot pools, and a slot whose getBattleMapEntity() is null counts as free.
    /// </summary>
    [Header("Share Building GUI")]
    public MoveArrowParent _sharedBuildingArrow;
	public BHUDConstruction _sharedConstructionButtons;
    public BHUDUpgradeBarParent[] _sharedUpgradeBar;
    public BHUDRemoveBarParent[] _sharedRemoveBar;
    public BHUDNameParent[] _sharedBHUDNameText;
    public BHUDLevelParent[] _sharedBHUDLevelText;

    private GUIShop _GUIShop;
    private GUIBuildingButtonsManager _buildingButtons;
    private GUIBuildingDialogManager _dialogs;
    private GUIBattleLogDialog _attackHistory;
    private GUIActiveItemDialog _activeItemDialog;
    private GUIItemDialog _itemDialog;
    private GUIGemsDialog _gemDialog;
    private GUIQuestInfoVillageScene _questInfoDialog;
    /// <summary>
    /// This registry of popup-like elements is read by checkSomePopUpOpen, closeAllGUI and
    /// openDialog. Add does not check for duplicates, so an element registered twice appears twice
    /// in the list.
    /// </summary>
    private List<GUIElement> _GUIElements;
    /// <summary>
    /// Each show method sets this to true. Only checkSomePopUpOpen and setSomePopUpOpen can clear
    /// it, and hideDialog reads it to decide whether to bring the buttons back.
    /// </summary>
    private bool _somePopUpOpen;    
    /// <summary>
    /// This holds the entity whose buttons were last requested. showButtons updates it even when it
    /// returns early.
    /// </summary>
    private BattleMapGameEntity _currentEntity;
    /// <summary>
    /// finishLoad sets this to true when the battle map loads; nothing in this class sets it back
    /// to false.
    /// </summary>
    private bool _finishLoad;
    private ScenesTransition _transitions;

    //Used when player finish build
    bool _avoidNextOpenButton;
    /// <summary>
    /// The list is created first because the setters and addGUIElement append to it. Pools and
    /// shared widgets must be ready before any scene-load or production event arrives.
    /// </summary>
    void Awake()
    {
        _GUIElements = new List<GUIElement>();
        initGUIPools();
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += finishLoad;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoadedHandler;
        Singleton<UnitProductionManager>.Instance.OnProductionStart += handleFinishAnyProduction;
        Singleton<UnitProductionManager>.Instance.OnProductionChanged += handleFinishAnyProduction;
        Singleton<UnitProductionManager>.Instance.OnProductionFinish += handleFinishAnyProduction;
        initSharedBuildingGUI();
    }

    /// <summary>
    /// Frees every remove-bar slot by binding it to null and marking it unselected.
    /// </summary>
    void onBuildingsStartLoading()
    {
        foreach (var remove in getAllSharedRemoveBar())
        {
            remove.setupWith(null, false);
        }
    }

    /// <summary>
    /// Only the village resets the player name label, the buttons and the shared arrow and texts;
    /// other battle maps leave them as they are.
    /// </summary>
    void onBattleMapWasLoaded()
    {
        bool inVillage = Singleton<SceneManager>.Instance.isVillage();
        if (inVillage)
        {
            setPlayerName(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName());
            hideButtons();
            showSharedBuildingMoveArrow(null, false);
			showSharedLevelText(null, false);
			showSharedNameText(null, false);
        }
    }

    void onQuestGuySceneWasLoadedHandler() {
    }

    /// <summary>
    /// GameObject.Find returns null when the path is missing, and reading .transform on that null
    /// throws. All pools share the one container.
    /// </summary>
    void initGUIPools()
    { 
        _poolGUIContainer = GameObject.Find("BothGUIManager/PoolsContainer").transform;
        PoolSystem.initGUIInventoryItemPrefabPool(_prefabInventoryItem, _poolGUIContainer);
        PoolSystem.initGUIInventoryActiveItemPrefabPool(_prefabInventoryItemActive, _poolGUIContainer);
        PoolSystem.initGUIRouletteInventoryItemPrefabPool(_prefabRouletteInventoryItem, _poolGUIContainer);
        PoolSystem.initGUIChatMessagesPrefabPool(_prefabChatMessage, _poolGUIContainer);

        //shop prefabs
        PoolSystem.initGUIShopBuildingPrefabPool(_prefabShopBuildingElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopResourcePrefabPool(_prefabShopResourceElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopBillingPrefabPool(_prefabShopBillingElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopShieldPrefabPool(_prefabShopShieldElemnt.gameObject, _poolGUIContainer);
    }

    /// <summary>
    /// Every slot is initialised and then bound to null so that all of them start free. The loops
    /// run from the last index down, the same order the show methods use to search. The arrow gets
    /// no init call, only setupWith.
    /// </summary>
    void initSharedBuildingGUI()
    {
        _sharedBuildingArrow.setupWith(null, false);
		_sharedConstructionButtons.init ();
		_sharedConstructionButtons.setupWith(null, false);

        for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
        {
            _sharedUpgradeBar[i].init();
            _sharedUpgradeBar[i].setupWith(null, false);
        }

        for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
        {
            _sharedRemoveBar[i].init();
            _sharedRemoveBar[i].setupWith(null, false);
        }

        for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
        {
            _sharedBHUDNameText[i].init();
            _sharedBHUDNameText[i].setupWith(null, false);
        }

        for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
        {
            _sharedBHUDLevelText[i].init();
            _sharedBHUDLevelText[i].setupWith(null, false);
        }
    }

    /// <summary>
    /// Marks loading as done so hideShop starts working, then refreshes the shop counts.
    /// </summary>
    void finishLoad()
    {
        _finishLoad = true;
        updateShopData();
    }

    public bool isSomePopUpOpen()
    {
        return _somePopUpOpen;
    }

    public void setSomePopUpOpen(bool open)
    {
        _somePopUpOpen = open;
    }

    /// <summary>
    /// Recomputes the flag from scratch. exclude lets an element that is closing not count itself.
    /// Example: the shop closes with exclude set to the shop; if no other registered element is
    /// visible, the flag ends false unless the confirmation dialog is showing.
    /// </summary>
    public void checkSomePopUpOpen(GUIElement exclude = null)
    {
        _somePopUpOpen = false;
        foreach (GUIElement element in _GUIElements)
        {
            if (exclude == element)
                continue;

            if (element.isVisible())
            {
                _somePopUpOpen = true;
                return;
            }
        }

        // The confirmation dialog belongs to BothGUIManager and is not in _GUIElements, so it is
        // checked separately here. This point is reached only when no registered element was
        // visible.
        if (Singleton<BothGUIManager>.Instance != null)
        {
            GUIElement dialog = Singleton<BothGUIManager>.Instance.getConfirmationDialog();
            if (exclude != dialog)
            {
                _somePopUpOpen |= dialog.isVisible();
            }
        }

    }

    /// <summary>
    /// Hides visible elements only; this method does not change _somePopUpOpen.
    /// </summary>
    public void closeAllGUI()
    {
        foreach (GUIElement element in _GUIElements)
        {
            if (element.isVisible())
            {
                element.hide();
            }
        }
    }

    /// <summary>
    /// A non-empty category opens that tab through clickInShopButton; an empty one shows the shop
    /// as it was. The flag is raised only if a shop has been registered. The battle-map entity
    /// selection is cleared either way, provided the touch object exists.
    /// </summary>
    public void showShop( string categoryToOpen = "")
    {
        if (_buildingButtons != null  && _buildingButtons.isShowingButtons() )
        {
			_buildingButtons.hideButtons ( false );
        }

        if (_GUIShop != null)
        {
            if (!string.IsNullOrEmpty(categoryToOpen))
            {
                _GUIShop.clickInShopButton(categoryToOpen);
            }
            else
            {
                _GUIShop.show ( true );
            }
            
            _somePopUpOpen = true;
        }

        //Clear touch entity
        var touchEntity = GameObject.Find("TouchOnBattleMapEntity");
        if (touchEntity != null)
        {
            touchEntity.GetComponent<TouchOnBattleMapEntity>().setBattleMapEntitySelection(false);
        }
    }

	/// <summary>
	/// Calls before the battle map has finished loading are ignored. After that, the building
	/// buttons are refreshed if they are still showing.
	/// </summary>
	public void hideShop()
	{
        if (!_finishLoad)
            return;
	  
		checkShowButtons ();
	}

    /// <summary>
    /// The data check applies only when a BuildingManager exists. When the instance is null, the
    /// shop still updates.
    /// </summary>
    public void updateShopData()
    {
        if (Singleton<BuildingManager>.Instance != null && Singleton<BuildingManager>.Instance.getMainBaseLevel() <= 0) // No hacemos nada hasta que tengamos cargado verdaderamente los datos
            return;

        if (_GUIShop != null)
        {
            _GUIShop.updateNumberBuildingNotBuilt();
        }
    }

    public void setEntity(BattleMapGameEntity entity)
    {
		_currentEntity = entity;
    }

    /// <summary>
    /// The entity is recorded before the one-shot skip, so a suppressed call still changes
    /// _currentEntity. The skip flag is consumed by exactly one call.
    /// </summary>
    public void showButtons(BattleMapGameEntity entity, bool force = false)
    {
	  _currentEntity = entity;
        if (_avoidNextOpenButton)
        {
            _avoidNextOpenButton = false;
            return;
        }
	  	
        if (_buildingButtons != null)
        {
            _buildingButtons.showButtons(entity, force);
        }
    }

    public void hideButtons()
    {
	  
	  
        if (_buildingButtons != null && _buildingButtons.isShowingButtons() )
        {
            _buildingButtons.hideButtons( true );
        }
    }

    /// <summary>
    /// Clears the skip flag for the inner showButtons call so it is not consumed, then restores it.
    /// Example: with the flag true, it is saved as true, the buttons reopen, and the flag is set
    /// back to true so the next ordinary showButtons is still skipped.
    /// </summary>
    public void resetButtons(bool force = false)
    {
	  hideButtons ();
        bool preValueAvoidNextOpenButton = _avoidNextOpenButton;
        _avoidNextOpenButton = false;
        showButtons(_currentEntity, force);
        _avoidNextOpenButton = preValueAvoidNextOpenButton;
    }

    //This method will re-open buttons like production buildings
    public void checkShowButtons()
    {
        // Works only when the buttons are already open, re-showing them for _currentEntity to
        // refresh their contents. It assumes _buildingButtons has been set.
        if (_buildingButtons.isShowingButtons())
        {
		_buildingButtons.showButtons (_currentEntity, false);
        }
    }

    /// <summary>
    /// Subscribed to production start, change and finish. The buttons are rebuilt only when they
    /// are open for the building whose ID matches.
    /// </summary>
    public void handleFinishAnyProduction(int buildingID, Productions.Production production)
    {
        if (_buildingButtons.isShowingButtons() && _currentEntity.getID() == buildingID)
        {
            resetButtons(false);
        }
    }

	/// <summary>
	/// Returns false only when a dialog manager exists and refuses the button. When no dialog
	/// manager is registered, it returns true without showing anything.
	/// </summary>
	public bool showBuildingDialog(GUIBuildingButton button)
	{
        if (_dialogs != null)
        {
            if (_dialogs.showDialog(button, _currentEntity))
            {
                if (_buildingButtons.isShowingButtons())
                {
                    _buildingButtons.hideButtons(false);
                }

                _somePopUpOpen = true;
            }

            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The buttons come back only if the buttons manager still reports them as showing and no popup
    /// is flagged. Callers would normally refresh the flag first, for example through
    /// checkSomePopUpOpen.
    /// </summary>
    public void hideDialog()
    {
        if (_buildingButtons != null  && _buildingButtons.isShowingButtons() && !isSomePopUpOpen() )
        {
            showButtons(_currentEntity, false);
        }
    }

	/// <summary>
	/// Does nothing unless a battle log dialog has been registered through setAttackHistory.
	/// </summary>
	public void showAttackHistory()
    {
        if (_attackHistory != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
				_buildingButtons.hideButtons ( false  );
            }

            _attackHistory.show(true);
            _somePopUpOpen = true;
        }
    }

    /// <summary>
    /// Does nothing unless an item dialog has been registered through setItemDialog.
    /// </summary>
    public void showItemDialog ()
    {
	  if (_itemDialog != null) 
	  {
		if (_buildingButtons.isShowingButtons ( )) 
		{
		    _buildingButtons.hideButtons ( false  );
		}

            _itemDialog.show(true);
            _somePopUpOpen = true;
	  }
    }

    /// <summary>
    /// Does nothing unless an active-item dialog has been registered through setActiveItemDialog.
    /// </summary>
    public void showActiveItemDialog()
    {
        if (_activeItemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }

            _activeItemDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    /// <summary>
    /// Unlike the other show methods, this one leaves the building buttons as they are.
    /// </summary>
    public void showQuestDialog() {
      if (_questInfoDialog != null)
      {
        _questInfoDialog.show ( true );

        _somePopUpOpen = true;
      }
    }
    /// <summary>
    /// Opens the dialog with no model attached.
    /// </summary>
    public void openDialog(string typeStr)
	{
        openDialog(typeStr, null);
    }

	public void openDialog(string typeStr, ICommonModel commonModel )
	{
	    // The check uses Contains, not a prefix test. For example, "InfoDataDialog" becomes
	    // "GUIInfoDataDialog", while any name that already contains "GUI" anywhere is left as it
	    // is.
	    if (!typeStr.Contains("GUI"))
	    {
	        typeStr = "GUI" + typeStr;
	    }
	    // An unqualified name makes Type.GetType search only the calling assembly and the core
	    // library.
	    Type type = Type.GetType(typeStr);
	    if (type == null)
	    {
	        Debug.Log("Dialog Type: " + typeStr + ", not found");
	        return;
	    }
	    GUIElement dialog = null;
	    // The match is on exact type, so subclasses do not match, and the first registered element
	    // of that type wins. If none is registered, nothing happens.
	    for (int i = 0; dialog == null && i < _GUIElements.Count; i++)
	    {
	        if (_GUIElements[i].GetType() == type)
	        {
	            dialog = _GUIElements[i];
	        }
	    }

	    if (dialog != null)
	    {
	        if (_buildingButtons.isShowingButtons())
	        {
	            _buildingButtons.hideButtons(false);
	        }

	        // Only GUIInfoDataDialog receives the model; other dialog types ignore it.
	        if (dialog is GUIInfoDataDialog)
	        {
	            (dialog as GUIInfoDataDialog).setCommonModel(commonModel);
	        }

	        dialog.show(true);
	        _somePopUpOpen = true;
	    }
	}

    /// <summary>
    /// The flag is raised before the dialog is shown. When BothGUIManager has no confirmation
    /// dialog, the call only logs a message.
    /// </summary>
    public void showConfirmationDialog(GUIConfirmationDialogInfo info)
    {
        if (Singleton<BothGUIManager>.instance.getConfirmationDialog() != null)
        {
            _somePopUpOpen = true;
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
        else
		{
			Debug.Log ("confirmation dialog disable");
		}
    }

    public void showGemDialog()
    {
        if (_gemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            _gemDialog.show(true);
            _somePopUpOpen = true;
        }
    }

    /// <summary>
    /// Ignored while a scene is loading. It clears the big-map selection, uses -1 to deselect the
    /// move info, points the map refresh at the player's cell, loads the player's own game state
    /// and notifies the tutorial if one exists.
    /// </summary>
    public void clickInHomekbutton()
    {
        if (Singleton<SceneManager>.Instance.isLoadingScene())
            return;

        GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>().unselectAll();
        Singleton<BigMap>.Instance.getMoveController().setMoveInfoSelected(-1, false);
        Singleton<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell());
        Singleton<SceneManager>.Instance.loadMainPlayerGameState();

        GameObject tutorial = GameObject.Find("TutorialDirector");
        if(tutorial != null) {
          tutorial.GetComponent<TutorialDirector>().onFinishBigMap ();
        }

    }

    public void clickInAttackbutton()
    {
    }

    /// <summary>
    /// A building still being placed is deleted before the switch to the big map, but only when the
    /// battle-map touch object exists.
    /// </summary>
    public void clickInMapButton()
    {
        if (Singleton<SceneManager>.instance.isLoadingScene ())
            return;
        
        var touch = GameObject.Find("TouchOnBattleMapEntity");
        if (touch != null)
        {
            touch.GetComponent<TouchOnBattleMapEntity>().unselectAll();
            Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
        }
        
        Singleton<SceneManager>.Instance.loadBigMapScene();
    }

    //Quests
    public void onQuestLogHandler() {
    }

    /// <summary>
    /// Moves the camera over the player's cell and clears the big-map selection. It loads no scene.
    /// </summary>
    public void clickInGoToVillage()
    {
        if (Singleton<SceneManager>.instance.isLoadingScene())
            return;

        BigMap scene = Singleton<BigMap>.Instance;
        Point playerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        Vector3 targetPos = playerCell.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(targetPos, 0.5f, 0f);

        GameObject.Find("TouchOnBigMap").GetComponent<TouchOnBigMap>().unselectAll();
        scene.getMoveController().setMoveInfoSelected(-1, false);
        scene.getBigMapRefresh().goingToBigMapTargetCell(playerCell); //So Home Button works properly
    }

    /// <summary>
    /// Unlike the other map buttons, this one does not check for a scene in progress. The target is
    /// the cell that QuestGuy.getClossestCellTo returns for the player's cell.
    /// </summary>
    public void clickInQuestButton() {
      Point selectedPoint = Singleton<DataPersistent>.instance.getMainPlayer ( ).getPlayerInfo ( ).getMapCell ( );
      selectedPoint = QuestGuy.getClossestCellTo ( selectedPoint );

      Vector3 targetPos = selectedPoint.gridSpaceToWorldSpace ( Constants.BIG_MAP_GRID_SPACE );
      Camera.main.GetComponent<TouchCameraInertiaTest> ( ).transitionMoveToPosIn ( targetPos, 0.5f, 0f );

      // Limpiamos touch de cell
      GameObject.Find ( "TouchOnBigMap" ).GetComponent<TouchOnBigMap> ( ).unselectAll ( );

      // Limpiamos seleccion planetaria
      BigMap scene = Singleton<BigMap>.Instance;
      scene.getMoveController ( ).setMoveInfoSelected ( -1, false );
      scene.getBigMapRefresh ( ).goingToBigMapTargetCell ( selectedPoint ); //So Home Button works properly
    }
    /// <summary>
    /// Registers the shop as a popup element and refreshes its counts right away.
    /// </summary>
    public void setGUIShop(GUIShop shop)
    {
        _GUIShop = shop;
        _GUIElements.Add(_GUIShop);
        updateShopData();
    }

    public void setGUIBuildingButtons(GUIBuildingButtonsManager buildingButtons)
    {
        _buildingButtons = buildingButtons;
    }

    /// <summary>
    /// Copies the manager's dialogs as they are at the time of this call; dialogs it gains later
    /// are not registered.
    /// </summary>
    public void setGUIDialogManager(GUIBuildingDialogManager dialogManager)
    {
        _dialogs = dialogManager;
        _GUIElements.AddRange(_dialogs.getAllDialogs().ToArray());
    }

    public void setAttackHistory(GUIBattleLogDialog attackHistory)
    {
        _attackHistory = attackHistory;
        _GUIElements.Add(_attackHistory);
    }

    public void setItemDialog(GUIItemDialog itemDialog)
    {
        _itemDialog = itemDialog;
        _GUIElements.Add(_itemDialog);
    }

    public void setActiveItemDialog(GUIActiveItemDialog activeItemDialog)
    {
        _activeItemDialog = activeItemDialog;
        _GUIElements.Add(_activeItemDialog);
    }
    
    public void setGemDialog(GUIGemsDialog gemDialog)
    {
        _gemDialog = gemDialog;
        _GUIElements.Add(_gemDialog);
    }

    public void setQuestInfoDialog(GUIQuestInfoVillageScene questInfoDialog) {
      _questInfoDialog = questInfoDialog;
      _GUIElements.Add ( _questInfoDialog );
    }

    /// <summary>
    /// No duplicate check is made here.
    /// </summary>
    public void addGUIElement(GUIElement newElement)
    {
        _GUIElements.Add(newElement);
    }

    /// <summary>
    /// List.Remove drops only the first occurrence of the element.
    /// </summary>
    public void removeGUIElement(GUIElement newElement)
    {
        _GUIElements.Remove(newElement);
    }

    public GUIShop getGUIShop()
    {
        return _GUIShop;
    }

    /// <summary>
    /// The entity is created before every GUI element is closed.
    /// </summary>
    public void createBuilding(ICommonModel commonModel)
    {
        Singleton<BuildingManager>.Instance.createNewEntity(commonModel);
        closeAllGUI();
    }

    public void upgradeBuilding(bool upgrade = true)
    {

        if (upgrade)
        {
            // Only Building and Trap entities reach checkUpgradeEntity; with upgrade set to false,
            // the method does nothing.
            if (_currentEntity is Building || _currentEntity is Trap)
            {
                if (Singleton<BuildingManager>.Instance.checkUpgradeEntity(_currentEntity, false))
                {
                    
                }
            }
        }
    }

    /// <summary>
    /// Nothing is spent on a shortfall. Example: holding 30 gems, a cost of 50 opens the gem dialog
    /// and returns false; a cost of 20 changes gems by -20 and returns true.
    /// </summary>
    public bool spendGems(int amountGems)
    {
        if (!Singleton<Requirements>.Instance.haveEnoughResource(EResource.GEMS, amountGems))
        {
            showGemDialog();
            return false;
        }
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, -amountGems, null);
        return true;
    }

    public BattleMapGameEntity getCurrentEntity()
    {
        return _currentEntity;
    }

    // Used when player finish build
    public void avoidNextOpenButton()
    {
        // The next showButtons call consumes this flag, while resetButtons keeps it in place.
        _avoidNextOpenButton = true;
    }

    /// <summary>
    /// The single arrow is rebound on each call, so the previous entity loses it.
    /// </summary>
    public void showSharedBuildingMoveArrow(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _sharedBuildingArrow.setupWith(battleMapEntity, selected);
    }

	public void showSharedConfirmationButtons(BattleMapGameEntity battleMapEntity, bool selected)
	{
		_sharedConstructionButtons.setupWith (battleMapEntity, selected);
	}

    /// <summary>
    /// Selecting binds the highest-index free slot; if every slot is taken, nothing changes.
    /// Deselecting releases the slot bound to the entity. Example: with three slots and slot 2
    /// busy, selecting uses slot 1.
    /// </summary>
    public void showSharedUpgradeBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == null)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; i--)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Scanning from the top, the search stops without change if it reaches a slot already bound to
    /// this entity before a free one. Example: slot 2 is bound to A, so selecting A again returns
    /// at slot 2.
    /// </summary>
    public void showSharedRemoveBar(BattleMapGameEntity battleMapEntity, bool selected)
    {

        if (selected)
        {
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == null)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, true);
                    return;
                }
                else if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    return;
                }
            }
        }


        else
        {
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; i--)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same slot rules as the upgrade bar: take the highest free slot, and release by
    /// matching the entity.
    /// </summary>
    public void showSharedNameText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same slot rules as showSharedNameText.
    /// </summary>
    public void showSharedLevelText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; i--)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the array itself, so changes made by callers affect these slots.
    /// </summary>
    public BHUDUpgradeBarParent[] getAllSharedUpgradeBar()
    {
        return _sharedUpgradeBar;
    }

    public BHUDRemoveBarParent[] getAllSharedRemoveBar()
    {
        return _sharedRemoveBar;
    }

	public void setPlayerName(string pName){
		// Writes the name into the TextMeshProUGUI on the object that transform.Search returns for
		// "PlayerName".
		transform.Search("PlayerName").GetComponent<TextMeshProUGUI>().text = pName;
	}

    void OnDestroy()
    {
        // Each unsubscription runs only if that manager's instance is still non-null at this
        // point.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
            Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoadedHandler;
        }
        if (Singleton<UnitProductionManager>.Instance != null)
        {
            Singleton<UnitProductionManager>.Instance.OnProductionStart -= handleFinishAnyProduction;
            Singleton<UnitProductionManager>.Instance.OnProductionChanged -= handleFinishAnyProduction;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish -= handleFinishAnyProduction;
        }
    }
}
