/*
 * One row of an active item list, showing an item's model, category cost and category icon, plus a
 * remaining-time countdown for items outside the UNITS category. init caches child components once
 * and can be called again to rebind the owning dialog, which receives the info and remove clicks.
 * A two-phase flip swaps between the item face and the description face. Each phase scales along X
 * over _animTime, and the next step is scheduled through the global time planner.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Cocos2D;
using TMPro;


public class GUIActiveItemElement : MonoBehaviour
{
    private GUIActiveItemDialog _parent;
    private GUIItemItemNormal _normalObject;
    private Item _item;
    private TextMeshProUGUI _categoryCost;
    private Image _imageCategory;

    private GameObject _timeObject;
    private TextMeshProUGUI _remainingTime;
    private TimePlanner _timePlan;


    private bool _initialized = false;

    private Transform _itemTransform;
    private Transform _infoTransform;
    private TextMeshProUGUI _infoText;

    public bool _showingInfo = false;
    public bool _doingAnim = false;
    public float _animTime = 0.3f;


    public void init(GUIActiveItemDialog dialog)
    {
        _parent = dialog;

        // The parent is rebound on every call, but the child lookups below run only on the first
        // call.
        if (_initialized)
            return;
            
        _normalObject = transform.Find("Item/ItemElementNormal").GetComponent<GUIItemItemNormal>();
        _normalObject.init(null,0);
        _itemTransform = transform.Find("Item");
        _infoTransform = transform.Find("ItemInfo");
        _infoText = _infoTransform.Find("Text").GetComponent<TextMeshProUGUI>();
        _infoTransform.gameObject.SetActive(false);
        _imageCategory = transform.Find("CategoryImage").GetComponent<Image>();
        _categoryCost = transform.Find("CategoryCost").GetComponent<TextMeshProUGUI>();
        _timeObject = transform.Find("RemainingTime").gameObject;
        _remainingTime = transform.Find("RemainingTime/Remaining").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public void updateData(Item item)
    {

        TimePlanner plan = item.getBehavior().getTimePlanner();
        // The item's category is upper-cased and compared with the enum name, so any casing of
        // "units" skips the countdown.
        if (item.getCategory().ToUpper().CompareTo(EItemCategory.UNITS.ToString()) != 0)
        {
            _timeObject.SetActive(true);
            // Looks up the globally registered planner by the item planner's id, so the countdown
            // reads that shared instance.
            _timePlan = SingletonEntity<GlobalTimePlanner>.Instance.findTimePlanner(plan.id);
        }
        else
        {
            _timeObject.SetActive(false);
        }

        _item = item;
        _normalObject.updateData(item.getModel());

        string s = TextModel.findByNameAndReplaceLbs(_item.getModel().ItemDescription);
        _infoText.text = s;



        _categoryCost.text = item.getBehavior().getCategoryCost().ToString();
        _imageCategory.sprite = item.getCategorySprite();

    }

    public void clickInInfo()
    {
        _parent.clickInInfo(_item.getModel());
    }

    public void firstAnimation()
    {
        _doingAnim = true;

        if (!_showingInfo)
        {
            // Phase one squeezes the visible face to zero width over _animTime. With the default
            // 0.3 s, the whole flip takes 0.6 s across both phases.
            Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 0f, 1f), _itemTransform);
        } else
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 0f, 1f), _infoTransform);
        }


        // secondAnimation is scheduled after the same duration, when the shrink has finished.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime, new InvokeTimeFinish(secondAnimation));
    }

    public void secondAnimation()
    {
        if (!_showingInfo)
        {
            _itemTransform.gameObject.SetActive(false);
            // The incoming face starts at zero X scale so it grows into view.
            _infoTransform.transform.localScale = new Vector3(0f, 1f, 1f);
            _infoTransform.gameObject.SetActive(true);
            Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 1f, 1f), _infoTransform);
        }
        else
        {
            _infoTransform.gameObject.SetActive(false);
            _itemTransform.transform.localScale = new Vector3(0f, 1f, 1f);
            _itemTransform.gameObject.SetActive(true);
            Singleton<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 1f, 1f), _itemTransform);
        }

        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime, new InvokeTimeFinish(finishAnims));
    }
    void finishAnims()
    {
        // _showingInfo flips only here, after both phases, so both phases read the side that was
        // showing when the flip began.
        _doingAnim = false;
        _showingInfo = !_showingInfo;
    }


    public void clickInRemoveItem()
    {
        _parent.clickInDestroyItem(_item);
    }
    void OnEnable()
    {

        // The countdown starts only if updateData set a planner before the object was enabled.
        // Unity stops the coroutine when the object is deactivated, and each enable starts a fresh
        // one.
        if (_timePlan != null)
            StartCoroutine(updateCorutine());
    }


    IEnumerator updateCorutine()
    {
        while (true)
        {
            _remainingTime.text = TimeUtils.getTimeString(_timePlan.remainingTotalTimeSec, false, 2);

            // The text refreshes once per second from the planner's remaining seconds.
            yield return new WaitForSeconds(1);
        }
    }

    public Item getItem()
    {
        return _item;
    }

}
