/*
 * Shows one shop category as a horizontally scrolling list of pooled elements, one per entry that
 * asks to be shown. GUIShop passes entries and header through updateData, which builds the list
 * only while the dialog is hidden. Lists that do not start with a building are sorted by
 * checkOrder, and hide returns every element to the pool of its type and resets the scroll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopDialog : GUIElement
{
    /// <summary>
    /// These prefabs are only returned by getPrefab; list elements themselves come from the
    /// PoolSystem pools.
    /// </summary>
    public GUIShopBuildingElement _prefabBuildingElemnt;
    public GUIShopResourceElement _prefabResourceElemnt;
    public GUIShopBillingElement _prefabBillingElemnt;
    public GUIShopShieldElement _prefabShieldElemnt;

    private string _currentCategory;

    private List<IShopElementData> _datas;
    private List<GUIShopElement> _datasShowing;
    private TextMeshProUGUI _text;
    private UIList _list;
    private ScrollRect _scroll;

    /// <summary>
    /// True when the player has less gold than food; set in loadElements and used by checkOrder to
    /// put gold packs first.
    /// </summary>
    private bool _lessGold;

    protected override void Awake()
    {
        base.Awake();

        _text = transform.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>();
        _list = transform.Find("Dialog/Categories/List").GetComponent<UIList>();
        _scroll = transform.Find("Dialog/Categories").GetComponent<ScrollRect>();

        _GUIManager.addGUIElement(this);
    }

    public void updateData(List<IShopElementData> datas, string headerText)
    {
        // A null list becomes empty. When already visible, only the scroll is reset to the start
        // and the new data is ignored.
        if (datas == null)
        {
            datas = new List<IShopElementData>();
        }

        if (!isVisible())
        {
            _currentCategory = headerText;
            // setData must run before loadElements, which iterates _datas.
            setData(datas);
            _text.text = headerText;
            loadElements();
        }
        else
        {
            if (_list != null)
            {
                ScrollRect sr = _list.GetComponentInParent<ScrollRect>();
                if (sr != null)
                {
                    sr.horizontalNormalizedPosition = 0f;
                }
            }
        }
    }

    public void hideAndOpenShop()
    {
        _GUIManager.showShop(String.Empty);
        hide();
    }

    public override void hide()
    {
        // With nothing showing there is nothing to return to the pools.
        if (_datasShowing == null || _datasShowing.Count <= 0)
        {
            base.hide();
            return;
        }

        for (int i = 0; i < _datasShowing.Count; i++)
        {
            // Each element goes back to the pool of its type, the same pool createGUIShopElement
            // drew it from.
            switch (_datasShowing[i].getData().getType())
            {
                case ESHOP_TYPE_ELEMNT.BILLING:
                    PoolSystem.guiGUIShopBillingPrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.BUILDING:
                    PoolSystem.guiGUIShopBuildingPrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.RESOURCE:
                    PoolSystem.guiGUIShopResourcePrefabPool.free(_datasShowing[i].gameObject);
                    break;
                case ESHOP_TYPE_ELEMNT.SHIELD:
                    PoolSystem.guiGUIShopShieldPrefabPool.free(_datasShowing[i].gameObject);
                    break;
            }
        }
        _datasShowing.Clear();

        if (_list != null)
        {
            ScrollRect sr = _list.GetComponentInParent<ScrollRect>();
            if (sr != null)
            {
                sr.horizontalNormalizedPosition = 0f;
            }
        }

        base.hide();
    }

    private void loadElements()
    {
        //Assign objects to the panel

        UIList list = transform.Find("Dialog/Categories/List").GetComponent<UIList>();

        _datasShowing = new List<GUIShopElement>();
        GUIShopElement elem;
        foreach (IShopElementData anShopElemnt in _datas)
        {
            // Entries whose needShow is false get no element.
            if(!anShopElemnt.needShow())
            {
                continue;
            }
            elem = createGUIShopElement(anShopElemnt);
            elem.name = anShopElemnt.getName();

            //add the shopdata to the shopelements
            elem.updateData(anShopElemnt);

            _datasShowing.Add(elem);
        }
        ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        _lessGold = resourceM.getCurrentValue(EResource.GOLD) < resourceM.getCurrentValue(EResource.FOOD);

        // Only the first element's type is checked: a list starting with a building keeps table
        // order, any other list is sorted.
        if(_datasShowing.Count > 0 && _datasShowing[0].getData().getType() != ESHOP_TYPE_ELEMNT.BUILDING)
        {
            _datasShowing.Sort(checkOrder);
        }
        //Poblate the list
        for (int i = 0; i < _datasShowing.Count; i++)
        {
            // Pooled objects are moved under the list and their scale reset to one.
            _datasShowing[i].transform.SetParent(list.transform);
            _datasShowing[i].transform.localScale = Vector3.one;
        }

        // Layout is rebuilt before the size check below reads the list width.
        list.Reposition(true);
        list.resize();

        //assign only one bool at the begining to horizontal
        if (_scroll.GetComponent<RectTransform>().sizeDelta.x > list.GetComponent<RectTransform>().sizeDelta.x)
        {
            _scroll.horizontal = false;
        }
        else
        {
            _scroll.horizontal = true;
        }
    }

    /// <summary>
    /// Comparison for List.Sort. Shields order by getTimeBuilt ascending; billing products come
    /// before everything else and by reward ascending; among resource packs, gold packs lead when
    /// _lessGold is true, otherwise food packs lead, each by reward ascending, and other pairs
    /// compare equal. E.g. with _lessGold true, a gold pack of 500 against a food pack gives -1.
    /// </summary>
    private int checkOrder(GUIShopElement e1, GUIShopElement e2)
    {
        if(e1.getData().getType() == ESHOP_TYPE_ELEMNT.SHIELD)
        {
            if(e1.getData().getTimeBuilt() < e2.getData().getTimeBuilt())
            {
                return -1;
            }
            else if (e1.getData().getTimeBuilt() > e2.getData().getTimeBuilt())
            {
                return 1;
            }

            return 0;
        }
        
        if(e1.getData().getType() == ESHOP_TYPE_ELEMNT.BUILDING)
        {
            return 0;
        }

        if(e1.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
        {
            if(e2.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
            {
                if(e1.getData().getReward() < e2.getData().getReward())
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            return -1;           
        }

        if(e2.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
        {
            return 1;
        }

        // Only e2 is checked for RESOURCE here; e1 is by now neither shield, building nor billing.
        if(e2.getData().getType() == ESHOP_TYPE_ELEMNT.RESOURCE)
        {
            if(_lessGold)
            {
                if(e1.getData().getResourceReward() == EResource.GOLD)
                {
                    if(e2.getData().getResourceReward() == EResource.GOLD)
                    {
                        if(e1.getData().getReward() < e2.getData().getReward())
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }

                    return -1;
                }
                else
                {
                    if(e2.getData().getResourceReward() == EResource.GOLD)
                    {
                        return 1;
                    }

                    return 0;
                }
            }

            if(e1.getData().getResourceReward() == EResource.FOOD)
            {
                if(e2.getData().getResourceReward() == EResource.FOOD)
                {
                    if (e1.getData().getReward() < e2.getData().getReward())
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }

                return -1;
            }
            else
            {
                if (e2.getData().getResourceReward() == EResource.FOOD)
                {
                    return 1;
                }

                return 0;
            }
        }

        return 0;
    }

    //-------------------------------------Data Manage

    public string getCurrentCategory()
    {
        return _currentCategory;
    }

    public void setData(List<IShopElementData> datas)
    {
        _datas = datas;
    }

    private GUIShopElement createGUIShopElement(IShopElementData data)
    {
        // Draws a recycled object from the pool matching the entry type; an unknown type gives
        // null.
        switch (data.getType())
        {
            case ESHOP_TYPE_ELEMNT.BILLING:
                return PoolSystem.guiGUIShopBillingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.BUILDING:
                return PoolSystem.guiGUIShopBuildingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.RESOURCE:
                return PoolSystem.guiGUIShopResourcePrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.SHIELD:
                return PoolSystem.guiGUIShopShieldPrefabPool.newObject().GetComponent<GUIShopElement>();
            default:
                return null;
        }
    }

    public GUIShopElement getPrefab(IShopElementData data)
    {
        switch (data.getType())
        {
            case ESHOP_TYPE_ELEMNT.BILLING:
                return _prefabBillingElemnt;
            case ESHOP_TYPE_ELEMNT.BUILDING:
                return _prefabBuildingElemnt;
            case ESHOP_TYPE_ELEMNT.RESOURCE:
                return _prefabResourceElemnt;
            case ESHOP_TYPE_ELEMNT.SHIELD:
                return _prefabShieldElemnt;
            default:
                return null;
        }
    }
}
