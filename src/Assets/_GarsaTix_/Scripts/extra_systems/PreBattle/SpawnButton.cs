/*
 * Base class for the attack screen's spawn buttons. init must run before any setter, because it
 * caches the selection image, amount text and level text that the setters write to. It also routes
 * clicks to the owning UnitsButtonsManager and makes the button non-interactive during replays.
 * Subclasses override the setters and doAction, and disableButton and enableButton act only when
 * the _enable flag changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using Cocos2D;

public class SpawnButton : MonoBehaviour {
	protected Image _selectionImage ;
	protected TextMeshProUGUI _textAmount;
	protected TextMeshProUGUI _levelText;
	protected UnitsButtonsManager _buttonManager;
	protected int _index;
	protected bool _selected;
	protected Sprite _normalSprite;
    /// <summary>
    /// Starts true, so calling enableButton before any disableButton does nothing and plays no
    /// scale pop.
    /// </summary>
    protected bool _enable = true;
    private float _durationScale = 0.1f;
	public virtual void init(UnitsButtonsManager buttonManager, int index) {
		Button button = GetComponent<Button>();
		button.onClick.AddListener(()=>{
			click();
		});

		button.enabled = button.interactable = !Singleton<SceneManager>.Instance.isReplay();

		_buttonManager = buttonManager;
		_selectionImage = transform.Find("SelectionImage").GetComponent<Image>();
		_textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_levelText = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
		_levelText.text = string.Empty;
		_index = index;
		

		// This only stops Unity's per-frame callbacks on this component, and the UI Button still
		// receives clicks.
		enabled = false;
	}

	public void drawColorToIcon(Color color) {
		transform.Find("UnitImage").GetComponent<Image>().color = color;
	}

	public void drawColor(Color color) {
		
		// GetComponentsInChildren also returns an Image on this object itself. Only the selection
		// highlight keeps its own color.
		foreach (Image child in GetComponentsInChildren<Image>()) {
			if (child.name.CompareTo("SelectionImage") == 0)
				continue;
			child.color = color;
		}
	}
	
	public void click(){
		_buttonManager.clickInUnitButton(this);
	}

	public virtual void doAction(){
		
	}

	public int getIndex() {
		return _index;
	}

	public bool isSelected(){
		return _selected;
	}

	public virtual void setSelected(bool selected) {
		_selectionImage.transform.gameObject.SetActive(selected);
		_selected = selected;
	}

	public virtual void setBackroundSprite(Sprite sprite) {
		Image img = transform.Find("WhiteImage").GetComponent<Image>();
		if(sprite != null) {		
			img.sprite = sprite;
		}else{
			img.gameObject.SetActive(false);
		}
	}

	public virtual void setSelectedSprite(Sprite sprite) {
		if(sprite != null){
			_selectionImage.sprite = sprite;
			_selectionImage.SetNativeSize();
		}else{
			_selectionImage.enabled = false;
		}
	}

	public virtual void setSprite(Sprite sprite) {
		// Records the first non-null sprite, because a null first call leaves the field null for
		// the next call to fill.
		if (_normalSprite == null)
			_normalSprite = sprite;
		Image img = transform.Find("UnitImage").GetComponent<Image>();

		if(sprite != null) {		
			img.sprite = sprite;
		}else{
			// A null sprite hides the unit image object instead of clearing its sprite.
			img.gameObject.SetActive(false);
		}

	}

	public virtual void setText(string text) {
		if(!string.IsNullOrEmpty(text)) {
			_textAmount.text = text;
		} else {
			_textAmount.text = string.Empty;
		}
	}

	/// <summary>
	/// A level of 0 or less clears the text. With onlyNumber, level 3 shows as "3"; otherwise
	/// "&lt;level&gt;" in the TID_UNIT_LEVEL_GUI text is replaced by "3".
	/// </summary>
	public virtual void setLevel(int level, bool onlyNumber = false) {
		if(level > 0) {
			if (onlyNumber)
				_levelText.text = level.ToString();
			else {
				KeyValuePair<string,string> pairLevel = new KeyValuePair<string, string>("<level>",level.ToString());
				_levelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI,pairLevel);
			}
		} else {
			_levelText.text = string.Empty;
		}
	}

	public virtual void setTextColor(Color color) {
		_textAmount.color = color;
	}

	public bool isSquad() {
		// True for SpawnUnitButton and for any class derived from it.
		return this is SpawnUnitButton;
	}

    public void disableButton()
    {
        if (!_enable)
            return;

        _enable = false;
        drawColor(Color.grey);    
        _textAmount.color = Color.red;
    }

    public void enableButton()
    {
        if (_enable)
            return;

        _enable = true;
        drawColor(Color.white);
        _textAmount.color = Color.white;

        // Pops the button to 1.5 times its size and back, with each step lasting 0.1 seconds.
        CCFiniteTimeAction spawn = new CCScaleTo(_durationScale, 1.5f, 1.5f);
        CCFiniteTimeAction spawnBack = new CCScaleTo(_durationScale, 1.0f, 1.0f);
        CCSequence sequence = new CCSequence(spawn, spawnBack);
        Singleton<CCActionManager>.Instance.AddAction(sequence,transform,false);

    }
}
