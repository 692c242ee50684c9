/*
 * Shop card for a buildable model. init caches the child widgets. updateData fills name, image,
 * storage icon, cost and icon, build time, owned/max count and the lock overlay. clickInElement
 * passes the card, its data and the _block flag to the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopBuildingElement : GUIShopElement
{
    private Image _image;
    private GUIShopStorageImage _storageImage;
    private TextMeshProUGUI _cost;
    private Image _costIcon;
    private TextMeshProUGUI _time;
    private TextMeshProUGUI _amount;
    private GameObject _locked;
    private TextMeshProUGUI _lockedText;

    private bool _block;

    protected override void init()
    {
        base.init();
        _image = transform.Find("Image").GetComponent<Image>();
        _storageImage = transform.Find("Image/StorageImage").GetComponent<GUIShopStorageImage>();
        _cost = transform.Find("Cost/Text").GetComponent<TextMeshProUGUI>();
        _costIcon = transform.Find("Cost/Icon").GetComponent<Image>();
        _time = transform.Find("Time/Text").GetComponent<TextMeshProUGUI>();
        _amount = transform.Find("Amount/Text").GetComponent<TextMeshProUGUI>();
        _locked = transform.Find("Locked").gameObject;
        _lockedText = transform.Find("Locked/Text").GetComponent<TextMeshProUGUI>();
    }

    public override void updateData(IShopElementData data)
    {
        base.updateData(data);

        ICommonModel model = data.getCommonModel();
        _name.text = TextModel.findByNameAndReplaceLbs(model.getNameTID());
        _image.sprite = model.getUISprite();
        updateStorageImage(model);

        EResource resourceCost = model.getResourceCost();
        _cost.text = model.getCost().ToString();
        // The cost turns red when the shop's resource check fails for this price.
        _cost.color = _shop.checkResource(resourceCost, model.getCost()) ? Color.white : Color.red;
        _costIcon.sprite = _shop.getResourceSprite(resourceCost);
        _time.text = TimeUtils.getTimeString(model.getTotalUpgradeInSec(), false, 2);
        // Shown as current/max, for example "2/4".
        _amount.text = _shop.getCurrentAmount(model.getTID()) + "/" + _shop.getMaxAmount(model);

        bool levelEnough = _shop.checkLevel(model);
        // _block is set when the level check or the amount check fails. Only a failed level check
        // shows the overlay, so a card blocked by amount alone looks unlocked.
        _block = !levelEnough || !_shop.checkAmount(model);

        _locked.SetActive(!levelEnough);
        if (!levelEnough)
        {
            // <level> is replaced by the model's Town Hall level; for example 5 puts 5 in the
            // unlock text.
            KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", model.getTHLevel().ToString());
            _lockedText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_UNLOCK, level);
        }
    }

    private void updateStorageImage(ICommonModel model)
    {
        BuildingModel buildingModel = model as BuildingModel;
        // Only BuildingClass "Resource" shows a storage icon; any other model, or one that is not
        // a BuildingModel, hides it.
        if (buildingModel == null || buildingModel.BuildingClass != "Resource")
        {
            _storageImage.hide();
            return;
        }
        // The second argument is true when the building produces a positive amount per hour.
        _storageImage.updateImage(buildingModel.getResourceProduced(), buildingModel.getResourcePerHour() > 0);
    }

    public override void clickInElement()
    {
        _shop.clickInShopElement(this, _data, _block);
    }
}
