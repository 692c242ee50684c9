/*
 * Item card cell. init stores the owning dialog and the cell's index and caches its images and
 * label. updateData draws the card frame, inner image, name and quality color from an ItemModel.
 * clickInItem reports the index back to the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIItemItemNormal : MonoBehaviour
{
    private GUIItemDialog _dialog;
    private int _index;

    private Image _card;
    private Image _image;
    private TextMeshProUGUI _name;

    public void init(GUIItemDialog dialog, int index)
    {
        _dialog = dialog;
        _index = index;

        _card = transform.Find("Card").GetComponent<Image>();
        _image = transform.Find("Card/Image").GetComponent<Image>();
        _name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(ItemModel model)
    {
        _card.sprite = SpriteCache.Instance.spriteByName(ResourcePaths.itemsGraphicsFolderRefPath + model.CardTypeImage);
        _image.sprite = SpriteCache.Instance.spriteByName(ResourcePaths.itemsGraphicsFolderRefPath + model.InCardImage);
        // A null or empty ItemName leaves the label blank instead of calling getName.
        _name.text = string.IsNullOrEmpty(model.ItemName) ? string.Empty : model.getName();
        _name.color = ItemModel.colorByQuality(model.Type);
    }

    public void clickInItem()
    {
        _dialog.clickInItem(_index);
    }
}
