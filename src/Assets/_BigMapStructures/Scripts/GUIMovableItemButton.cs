/*
 * Drives one action button of the movable-item popup. show activates it, and only for BOOST does
 * it show the box and fill it with the item's big-map move cost. init must run first to cache the
 * "Box" child.
 */
using UnityEngine;
using TMPro;

public class GUIMovableItemButton : MonoBehaviour
{
    public PVEMovableItemSelectedGUI.TypeButton _type;
    private GameObject _box;
    private EResource _res;
    private float _cost;

    public void init()
    {
        _box = transform.Find("Box").gameObject;
    }

    public void show(MovableItem item)
    {
        gameObject.SetActive(true);
        if (checkIfShowAdicionalInfo())
        {
            _box.gameObject.SetActive(true);
            updateButtonData(item);
        }
        else
        {
            _box.gameObject.SetActive(false);
        }
    }

    private void updateButtonData(MovableItem item)
    {
        switch (_type)
        {
            case PVEMovableItemSelectedGUI.TypeButton.BOOST:
                updateBoostButtonData(item);
                break;
        }
    }

    /// <summary>
    /// The cost is read from the item's move info at the moment show is called. It is not refreshed
    /// afterwards.
    /// </summary>
    private void updateBoostButtonData(MovableItem item)
    {
        float deltaCost = item.getMoveInfo().getBigMapMoveInfoCost();
        setCost(deltaCost);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    private bool checkIfShowAdicionalInfo()
    {
        return _type == PVEMovableItemSelectedGUI.TypeButton.BOOST;
    }

    public PVEMovableItemSelectedGUI.TypeButton getTypeButton()
    {
        return _type;
    }

    public float getCost()
    {
        return _cost;
    }

    /// <summary>
    /// Stores the cost and writes its float.ToString form into "Box/Cost". The text is looked up by
    /// path on every call.
    /// </summary>
    public void setCost(float newCost)
    {
        _cost = newCost;
        TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
        text.text = _cost.ToString();
    }
}
