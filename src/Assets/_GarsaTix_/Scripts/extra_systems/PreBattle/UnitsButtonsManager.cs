/*
 * Builds the attack screen's spawn buttons from AttackItems, one per item, and keeps them in step
 * with AttackItems events for selection, spawns and mana. Awake registers this object with the
 * parent AttackGUIManager. In scout mode it stops before looking up the lists, so no buttons are
 * loaded. With _together set, every button goes into one list. Otherwise unit buttons go to a
 * scrolling squads list and spell buttons to a spells list. Each button's index matches its
 * position in both _buttons and getItems, and the handlers rely on that when they index _buttons
 * by item index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnitsButtonsManager : MonoBehaviour {
	public GameObject _spawnButtonPrefab;
	private UIList _list;
	private UIList _buttonsSquads;
	private UIList _buttonsSpells;
	private List<SpawnButton> _buttons;
	private SpawnButton _buttonSelected;
	private AttackGUIManager _attackGUIManager;
	private AttackItems _attackItems;
	public  bool _together = true;
	
	public void Awake() {

		_attackItems = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
		_attackGUIManager = gameObject.GetComponentInParent<AttackGUIManager>();
		_attackGUIManager.setUnitButtonsManagers(this);
		_buttons = new List<SpawnButton>();
		// _buttons is already created at this point, so the mana and colour methods loop over an
		// empty list in scout mode.
		if(Singleton<SceneManager>.Instance.isScout())
			return;

		_list = transform.Find("List").GetComponent<UIList>();
		_buttonsSquads = transform.Find("SquadsScroll/Squads").GetComponent<UIList>();
		_buttonsSpells = transform.Find("Spells").GetComponent<UIList>();
		loadButtons();
	}
	
	public void loadButtons() {
		
		// With no items, no event handlers are subscribed and no button is selected.
		if(_attackItems.getItems().Count <= 0)
			return;

		// The buttons are created before the handlers are subscribed, so every index an event
		// passes already has a button in _buttons.
		loadAllButtons();
		_attackItems.OnItemSelectedChanged += onSquadSelectedChanged;
		
		_attackItems.OnItemSpawn += onSquadSpawn;
		_attackItems.OnUpdateManaCounter += onUpdateManaCounter;
		// Sets each spell button's enabled state from the starting mana, before any mana event
		// arrives.
		onUpdateManaCounter(_attackItems.getCurrentMana());
		if(_together) {
			_list.Reposition(true);
		} else {

			_buttonsSquads.Reposition(false);
			_buttonsSquads.resize(0,0);
			if (!Singleton<SceneManager>.Instance.isReplay()) {
				_buttonsSquads.transform.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
				// If the squads content is narrower than its scroll view, horizontal scrolling is
				// turned off.
				if (_buttonsSquads.GetComponent<RectTransform>().sizeDelta.x<_buttonsSquads.transform.parent.GetComponent<RectTransform>().sizeDelta.x)
				{
					_buttonsSquads.transform.parent.GetComponent<ScrollRect>().horizontal = false;
				}
			}
			_buttonsSquads.transform.parent.GetComponent<CanvasGroup>().interactable = false;
			_buttonsSquads.transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = false;
			_buttonsSpells.Reposition(false);
			_buttonsSpells.resize(0,0);

		}

		// The first child of the container in use is selected by default. In separated mode that
		// is the first unit button, not the first item.
		if(_together) {
			if(_list.transform.childCount > 0) {
				_buttonSelected = _list.transform.GetChild(0).GetComponent<SpawnButton>();
				_attackItems.setSelectedIndx(_buttonSelected.getIndex());
			}
		} else { 
			if(_buttonsSquads.transform.childCount > 0) {
				_buttonSelected = _buttonsSquads.transform.GetChild(0).GetComponent<SpawnButton>();
				_attackItems.setSelectedIndx(_buttonSelected.getIndex());
			}
		}
	}

	public void loadAllButtons() {
		
		int index = 0;
		foreach(AttackItem attackItem in _attackItems.getItems()) 
			generateButton(attackItem, index++);

	}
	
	/// <summary>
	/// Adds a SpawnSpellButton or SpawnUnitButton component to the prefab instance, chosen by item
	/// type. The button text shows the spell's mana cost or the unit count.
	/// </summary>
	private void generateButton(AttackItem item, int index) {
		GameObject newItem = UnityEngine.Object.Instantiate(_spawnButtonPrefab);
		newItem.name = "Spawn"+item.getTID().ToString();
		SpawnButton data = null;
		Sprite spriteData = null;
		int level = 0;
		string numUnitsText = string.Empty;
		if(item is SpellItem) {
			data = newItem.AddComponent<SpawnSpellButton>();
			data.init(this, index);
			data.setTextColor(Color.white);
			data.setSelected(false);
			TID tid = item.getTID();
			level = item.getLevel();
			SpellModel spellModel = null;
			spellModel = BaseModel<SpellModel>.getByTID(tid, level);
			numUnitsText = spellModel.ManaCost.ToString();
			spriteData = SpriteCache.Instance.getGUISprite(spellModel.IconExportName);
			data.setBackroundSprite(spriteData);
			// Clearing the sprite here means setSprite below receives null for spells, so the
			// spell icon is shown only as the background.
			spriteData = null;

			if(_together) {
				newItem.transform.SetParent(_list.transform);
			} else {
				newItem.transform.SetParent(_buttonsSpells.transform);
			}
			newItem.transform.localScale = Vector3.one;
			// In the attack scene, spell buttons are anchored bottom-right. Elsewhere they are
			// anchored middle-left, like unit buttons.
			if(Singleton<SceneManager>.Instance.isAttack())
			{
				newItem.GetComponent<RectTransform>().pivot = new Vector2(1F,0F);
				newItem.GetComponent<RectTransform>().anchorMin = new Vector2(1F,0F);
				newItem.GetComponent<RectTransform>().anchorMax = new Vector2(1F,0F);
			}
			else
			{
                newItem.GetComponent<RectTransform>().pivot = new Vector2(0F,.5F);
				newItem.GetComponent<RectTransform>().anchorMin = new Vector2(0F,.5F);
                newItem.GetComponent<RectTransform>().anchorMax = new Vector2(0, .5F);
			}
		} else if(item is UnitItem) {
			data = newItem.AddComponent<SpawnUnitButton>();
			data.init(this, index);

			TID tid = item.getTID();
			level = item.getLevel();
			numUnitsText = ((UnitItem)item).getNumUnits().ToString();
			spriteData = SpriteCache.Instance.getGUISprite(BaseModel<UnitModel>.getByTID(tid, level).IconExportName);
            
            ((SpawnUnitButton)data).setSpriteUnselect(spriteData);



			if(_together){
				newItem.transform.SetParent(_list.transform);
			}else{
				newItem.transform.SetParent(_buttonsSquads.transform);
			}
			newItem.transform.localScale = Vector3.one;

            newItem.GetComponent<RectTransform>().pivot = new Vector2(0F,.5F);
            newItem.GetComponent<RectTransform>().anchorMin = new Vector2(0F,.5F);
            newItem.GetComponent<RectTransform>().anchorMax = new Vector2(0F,.5F);
		}
        else
        {
           Debug.LogError("no object");
        }

		// In replays, the level is passed with onlyNumber set.
		bool onlyNumber = Singleton<SceneManager>.Instance.isReplay();
		data.setLevel(level, onlyNumber);
		data.setSprite(spriteData);
		data.setText(numUnitsText);
		data.setSelected(false);

		// Buttons are added in item order, so _buttons[i] belongs to item i.
		_buttons.Add(data);

	}
	
	/// <summary>
	/// Only forwards the item index to AttackItems. This class changes how buttons look only
	/// through the AttackItems event handlers.
	/// </summary>
	public void clickInUnitButton(SpawnButton unitButton) {

		int index = unitButton.getIndex();
		_attackItems.performAction(unitButton.getIndex());

	}

	/// <summary>
	/// Clears the previous highlight first. A negative index leaves nothing selected, while an
	/// index such as 2 highlights _buttons[2].
	/// </summary>
	private void onSquadSelectedChanged(int selected){
		if(_buttonSelected != null) {
			_buttonSelected.setSelected(false);
		}
		
		if(selected >= 0) {
			_buttonSelected = _buttons[selected];
			_buttonSelected.setSelected(true);
		} else {
			_buttonSelected = null;
		}
		
		
	}
	
	/// <summary>
	/// Only unit buttons change their count on a spawn. Spell buttons are refreshed through the
	/// mana event instead.
	/// </summary>
	private void onSquadSpawn(int selected){
		AttackItem item = _attackItems.getItem(selected);
		if(item is UnitItem) {
			((SpawnUnitButton)_buttons[selected]).changeInNumUnits((UnitItem)item);
		}
	}

	private void onUpdateManaCounter(int amount) {
		haveEnoughMana(amount);
	}
	
	public void drawAllManaButtonsToColor(Color color) {
		
		foreach(SpawnButton child in _buttons) {
			if(child is SpawnSpellButton) {
				child.drawColorToIcon(color);
			}
		}
	}
	
	/// <summary>
	/// A spell button is enabled only when mana is at least the spell's cost. For example, with
	/// mana 5, a spell costing 6 is disabled and one costing 5 is enabled.
	/// </summary>
	public void haveEnoughMana(int mana) {
		SpellModel spellModel;
		foreach(SpawnButton child in _buttons) {
			if(child is SpawnSpellButton) {
				spellModel = BaseModel<SpellModel>.getByTID(_attackItems.getItem(child.getIndex()).getTID(), _attackItems.getItem(child.getIndex()).getLevel());
				if(mana < spellModel.ManaCost) {
					child.disableButton();
				} else {
					child.enableButton();
				}
			}
		}
	}

	/// <summary>
	/// When onlyIfSpawn is set, only the selected unit buttons are recoloured. Spell buttons are
	/// never touched here.
	/// </summary>
	public void drawAllAbilityButtonsToColor(Color color, bool onlyIfSpawn) {
		foreach(SpawnButton child in _buttons) {
			if(child is SpawnUnitButton) {
				if(onlyIfSpawn) {
					SpawnUnitButton unitButton = (SpawnUnitButton)child;
					if(!unitButton.isSelected())
						continue;
				}
				child.drawColorToIcon(color);
			}
		}
	}


	public void hide(){
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Unsubscribes the three handlers added in loadButtons. The null check covers objects whose
	/// Awake never assigned _attackItems.
	/// </summary>
	void OnDestroy()
	{
		if(_attackItems != null)
		{
			_attackItems.OnItemSelectedChanged -= onSquadSelectedChanged;
			_attackItems.OnItemSpawn -= onSquadSpawn;
			_attackItems.OnUpdateManaCounter -= onUpdateManaCounter;
		}
	}

	
}
