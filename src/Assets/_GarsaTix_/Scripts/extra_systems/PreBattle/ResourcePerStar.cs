/*
 * Shows the resource loot per star for the level of the last visited big-map node. It hides itself
 * during the tutorial or when that value is zero or less.
 */
using UnityEngine;
using TMPro;


public class ResourcePerStar : MonoBehaviour {
    public TextMeshProUGUI _text;
    // Use this for initialization
    void Start()
    {
        BigMapNodeInfo bMap = Singleton<BigMap>.Instance.getLastVisitedNodeInfo();
        int resourcesPerStar = PVEResourceLootPerStarModel.getResourceLootPerStar(bMap.model.Level);

        if (Singleton<GameInfo>.Instance.playingTutorial || resourcesPerStar <= 0){
            this.gameObject.SetActive(false);
            return;
        }
            

        _text.text = "" + "Res per Stars "+ resourcesPerStar;
    }
}
