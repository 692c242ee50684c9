/*
 * Shows a floating number above the parent caravan for each resource collected. Numbers raised
 * during one collection are stacked upward by _offsetValue, and the stack resets when the caravan
 * reports the collection finished.
 */
using UnityEngine;
using GarnoVik.Game;

public class CaravanFloatingNumber : MonoBehaviour {
	 public Vector3 _offsetValue;

     Caravan _caravan;

     Vector3 _offset;

     void Start () {
        _caravan = GetComponentInParent<Caravan>();
        registerAllListeners();
    }

    protected void registerAllListeners(){
       _caravan.OnCollect += new Caravan.CaravanCollect(onCollect);
       _caravan.OnFinishCollect += new Caravan.CaravanCollectFinish(onFinishCollect);
    }

    void onFinishCollect()
    {
       _offset = Vector3.zero;
    }

    void onCollect(EResource res, int value)
    {
        FloatingElementInfo floatingInfo = new FloatingElementInfo();
        floatingInfo.text = value.ToString();
        floatingInfo.lifeTime = 1.0f;
        floatingInfo.posX = _caravan.transform.position.x;
        // One unit above the caravan plus the stacking offset, so several resources collected
        // together do not overlap.
        floatingInfo.posY = _caravan.transform.position.y + 1.0f + _offset.y;
        floatingInfo.fontSize = 40;
        floatingInfo.scale = 0.007f;
        // Resources other than food, gold and gems leave the color at FloatingElementInfo's
        // default.
        if (res == EResource.FOOD){
            floatingInfo.color = new Color32(75, 0, 130, 255);
       }
       else if (res == EResource.GOLD){
            floatingInfo.color = new Color32(255, 215, 0, 255);
       }
       else if (res == EResource.GEMS) {
            floatingInfo.color = new Color(0.0f, 1.0f, 0.0f);
       }
        BattleMap.Instance.addFloatingElement(floatingInfo);
        _offset += _offsetValue;
    }
}
