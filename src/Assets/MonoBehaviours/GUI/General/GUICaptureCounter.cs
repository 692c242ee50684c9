/*
 * Shows how many PVE captures the main player holds against the global maximum, along with the
 * summed gold and food per hour of the captured nodes. It refreshes each time the main player is
 * loaded, and all four texts are hidden while there are no captures.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class GUICaptureCounter : MonoBehaviour
{
    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _counterText;
    private TextMeshProUGUI _goldPerHour;
    private TextMeshProUGUI _foodPerHour;

    private void Awake()
    {
        _headerText = transform.Find("CaptureText").GetComponent<TextMeshProUGUI>();
        _counterText = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _goldPerHour = transform.Find("GoldText").GetComponent<TextMeshProUGUI>();
        _foodPerHour = transform.Find("FoodText").GetComponent<TextMeshProUGUI>();

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded ;
    }

    private void onPlayerWasLoaded(Player p, bool isMainPlayer)
    {
        // Loads of other players do not change the counter.
        if (!isMainPlayer)
            return;
        
        CaptureManager capMan = Singleton<DataPersistent>.Instance.getMainPlayer().getCaptureMan();

        int curCapts = capMan.getCurrentCapNumber();
        int maxPVECapture = BaseModel<GlobalsModel>.FindByName("MAX_PVE_CAPTURE", 1).NumberValue;

        // A count of zero or below hides every text and skips the sums.
        if (curCapts <= 0)
        {
            _headerText.gameObject.SetActive(false);
            _counterText.gameObject.SetActive(false);
            _goldPerHour.gameObject.SetActive(false);
            _foodPerHour.gameObject.SetActive(false);

                return;
        }
        else
        {
            _headerText.gameObject.SetActive(true);
            _counterText.gameObject.SetActive(true);
            _goldPerHour.gameObject.SetActive(true);
            _foodPerHour.gameObject.SetActive(true);
        }

        List<CaptureInfo> captures = capMan.getCapturePVE();

        TID tpveType;
        int capLvl;
        BigMapNodeModel curCaptureInfo;

        int curGold = 0;
        int curfood = 0;
        // Each capture's node model is looked up by its type and level, and its hourly rates are
        // added. For example, captures giving 10 and 15 gold per hour give 25.
        for (int i = 0; i < captures.Count; i++)
        {
            tpveType = captures[i].PVEType;
            capLvl = captures[i].PVELvl;

            curCaptureInfo = BaseModel<BigMapNodeModel>.getByTID(tpveType, capLvl);
            curfood += curCaptureInfo.FoodCaptureH;
            curGold += curCaptureInfo.GoldCaptureH;
        }

        // For example, 2 captures with a maximum of 5 show "2/5".
        _counterText.text = curCapts + "/" + maxPVECapture;

        string tid = ResourceModel.getResourceTIDName(EResource.GOLD);
        // The text is the localized resource name, then "/hr ", then the sum, as in "<name>/hr
        // 25".
        _goldPerHour.text = TextModel.findByNameAndReplaceLbs(tid) + "/hr " + curGold;

        tid = ResourceModel.getResourceTIDName(EResource.FOOD);
        _foodPerHour.text = TextModel.findByNameAndReplaceLbs(tid) + "/hr " + curfood;
    }

    private void OnDestroy()
    {
        // The DataPersistent instance may already be destroyed at teardown, so it is checked
        // before unsubscribing.
        if (Singleton<DataPersistent>.Instance != null)
        {
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerWasLoaded;
        }
    }
}
