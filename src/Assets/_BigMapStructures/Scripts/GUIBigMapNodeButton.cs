/*
 * Drives one action button of the big-map node popup. The parent popup calls init once to cache
 * the "Box" child, then calls show and hide on each selection. Only a MOVE_BASE button gets the
 * box. For it, a coroutine rewrites the box text with the move-base cooldown every second and
 * hides the box once the cooldown ends.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class GUIBigMapNodeButton : MonoBehaviour {
    public PVEBigMapNodeSelectedGUI.TypeButton _type;
    private GameObject _box;
    private EResource _res;
    private float _cost;

    public void init()
    {
        _box = transform.Find("Box").gameObject;
    }

    /// <summary>
    /// Needs init to have run first, since _box is read here.
    /// </summary>
    public void show(BigMapGraphNode node)
    {
        gameObject.SetActive(true);
        if (checkIfShowAdicionalInfo())
        {
            _box.gameObject.SetActive(true);
            updateButtonData(node);
        }
        else {
            _box.gameObject.SetActive(false);
        }
    }

    private void updateButtonData(BigMapGraphNode node)
    {
        switch (_type)
        {
            case PVEBigMapNodeSelectedGUI.TypeButton.ATTACK:
                updateAttackButtonData(node);
                break;
            case PVEBigMapNodeSelectedGUI.TypeButton.SCOUT:
                updateScoutkButtonData(node);
                break;
            case PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE:
                updateMoveBaseButtonData(node);
                break;

        }
    }

    private void updateAttackButtonData(BigMapGraphNode node)
    {
        float deltaCost = 100;
        setCost(deltaCost);
    }

    private void updateScoutkButtonData(BigMapGraphNode node)
    {
        float deltaCost = 100;
        setCost(deltaCost);
    }

    /// <summary>
    /// The cooldown is cast to int before the test. So 0.8 seconds left counts as 0 and hides the
    /// box without starting the countdown.
    /// </summary>
    private void updateMoveBaseButtonData(BigMapGraphNode node)
    {
        int remainingColdDownSec = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getRemainingColdDownSec();
        if (remainingColdDownSec > 0)
        {
            // Stops a countdown left from an earlier show, so that two loops never write the same
            // text.
            StopAllCoroutines();
            StartCoroutine(upateValueCo());
            _box.SetActive(true);
        }
        else {
            _box.SetActive(false);
        }
    }

    /// <summary>
    /// Re-reads the cooldown every second. With 125 seconds left, the text comes from
    /// TimeUtils.getTimeString(125, false, 2), and it is refreshed until the value is 0 or below.
    /// </summary>
    private IEnumerator upateValueCo()
    {
        while (true)
        {
            double remainingSecs = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getRemainingColdDownSec();

            if (remainingSecs <= 0)
            {
                break;
            }

            TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
            text.text = TimeUtils.getTimeString(remainingSecs, false, 2);
            yield return new WaitForSeconds(1);
        }

        // Runs only after the loop breaks, so the box disappears when the cooldown ends.
        _box.SetActive(false);
        
    }

    public void hide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private bool checkIfShowAdicionalInfo()
    {
        return _type == PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE;
    }

    public PVEBigMapNodeSelectedGUI.TypeButton getTypeButton()
    {
        return _type;
    }
    
    public float getCost()
    { 
        return _cost;
    }

    /// <summary>
    /// Writes float.ToString of the cost, so 100 shows as "100". It also re-enables the text
    /// component in case it was turned off.
    /// </summary>
    public void setCost(float newCost)
    {
        _cost = newCost;
        TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
        text.enabled = true;
        text.text = _cost.ToString();
    }
}
