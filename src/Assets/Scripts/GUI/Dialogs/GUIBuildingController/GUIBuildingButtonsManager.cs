/*
 * Collects every GUIBuildingButton below it, wires each Button click to that button's
 * clickInButton, hides all of them and registers with GUIManager. showButtons turns on the buttons
 * that hasButton accepts for the selected entity. hasButton switches on each button's dialog name
 * and checks the entity's type and state. _showButtonsForAllBuildings and
 * _buttonFuncionalityEnabled are only ever set to true, relaxing the tutorial gating.
 * _showingButtons tells whether the bar is meant to be up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// while the tutorial is played the bar shows only when a step forces it, and its buttons do nothing until the tutorial gives them back
public class GUIBuildingButtonsManager : MonoBehaviour
{
    private List<GUIBuildingButton> _buttons;
    private bool _showingButtons;
    private bool _showButtonsForAllBuildings;
    private bool _buttonFuncionalityEnabled;

    void Awake()
    {
        // Passing true includes inactive children, so buttons disabled in the scene are still
        // found.
        _buttons = new List<GUIBuildingButton>(GetComponentsInChildren<GUIBuildingButton>(true));
        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].GetComponent<Button>().onClick.AddListener(_buttons[i].clickInButton);
        }
        hideAllButtons();
        Singleton<GUIManager>.Instance.setGUIBuildingButtons(this);
    }

    public bool isShowingButtons()
    {
        return _showingButtons;
    }

    public void showButtons(BattleMapGameEntity entity, bool force)
    {
        bool playingTutorial = Singleton<GameInfo>.Instance.playingTutorial;
        // No entity, an entity still pre-creating, or a tutorial step that neither forces the bar
        // nor allows all buildings: the bar is hidden and unselected.
        if (entity == null || entity.getController().isPreCreating() || (playingTutorial && !_showButtonsForAllBuildings && !force))
        {
            hideButtons(true);
            return;
        }

        _showingButtons = true;
        for (int i = 0; i < _buttons.Count; i++)
        {
            GUIBuildingButton button = _buttons[i];
            bool show = hasButton(entity, button);
            button.gameObject.SetActive(show);
            if (show)
            {
                // Outside the tutorial the button is always interactable; inside it, only once
                // functionality is enabled or this call is forced.
                button.GetComponent<Button>().interactable = !playingTutorial || _buttonFuncionalityEnabled || force;
            }
        }
    }

    // without unselect the bar comes back when the dialog that hid it closes
    public void hideButtons(bool unselect)
    {
        hideAllButtons();
        if (unselect)
        {
            _showingButtons = false;
        }
    }

    public void showButtonsForAllBuildings()
    {
        _showButtonsForAllBuildings = true;
    }

    public void enableAllButtonFuncionality()
    {
        _buttonFuncionalityEnabled = true;
        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Button names not matched by any case return false, so the button stays hidden.
    /// </summary>
    private bool hasButton(BattleMapGameEntity entity, GUIBuildingButton button)
    {
        bool isArmyCamp = entity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP;
        switch (button.getDialogName())
        {
            case GUIManager.Dialogs.InfoDialog:
                // Army camps use their own info dialog, and environment entities get no info
                // button.
                return !isArmyCamp && !(entity is EnvironmentEntity);
            case GUIManager.Dialogs.ArmyCampInfoDialog:
                return isArmyCamp;
            case GUIManager.Dialogs.UpgradeDialog:
                return canBeUpgraded(entity);
            case GUIBuildingTrainUnitButton.TRAIN_UNIT:
                return entity is Barrack && ((GUIBuildingTrainUnitButton)button).isUnlockedIn((Barrack)entity);
            case GUIBuildingTrainManaButton.TRAIN_MANA:
                return entity is SpellHouse;
            case GUIBuildingRemoveButton.REMOVE:
                return entity is EnvironmentEntity && !entity.getController().isRemoving();
            case GUIBuildingCancelUnitButton.CANCEL_UNIT:
                return entity is Barrack && ((GUIBuildingCancelUnitButton)button).isQueuedIn((Barrack)entity);
            case GUIBuildingResearchButton.RESEARCH:
                return entity is ResearchLab && ((GUIBuildingResearchButton)button).isOfferedBy((ResearchLab)entity);
            case GUIBuildingCancelButton.CANCEL:
                return entity.getController().getBarHelper() != null;
            case GUIBuildingFinishNowButton.FINISH_NOW:
                // && binds tighter than ||, so this reads: a bar helper is present, or a lab is
                // researching, or a barrack has production on.
                return entity.getController().getBarHelper() != null || entity is ResearchLab && ((ResearchLab)entity).isResearchingOn()
                    || entity is Barrack && Singleton<UnitProductionManager>.Instance.isProductionOn(entity.getID());
        }
        return false;
    }

    private bool canBeUpgraded(BattleMapGameEntity entity)
    {
        // Only buildings and traps can be upgraded.
        if (!(entity is Building) && !(entity is Trap))
        {
            return false;
        }

        BattleMapEntityController controller = entity.getController();
        if (controller.isUpgrading() || controller.isRemoving())
        {
            return false;
        }

        ICommonModel model = entity.getCommonModel();
        // Upgradable only while the current level differs from the level of the model's last
        // level.
        return model.getLevel() != model.getLastLevel().getLevel();
    }

    private void hideAllButtons()
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].gameObject.SetActive(false);
        }
    }
}
