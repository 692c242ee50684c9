/*
 * Keeps the shop button's notification badge in step with a count passed in by the caller: a
 * positive count shows the badge and its text with the number, and zero or a negative count hides
 * both.
 */
using UnityEngine;
using TMPro;

public class GUIShopButton : MonoBehaviour
{
    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationText;

    private void init()
    {
        _notificationBadge = transform.Find("NotificationBadge").gameObject;
        _notificationText = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(int notBuilt)
    {
        // Child lookups happen lazily on the first update, so updateData can be called before any
        // other setup. Both children must exist, or Find returns null and the dereference throws.
        if (_notificationBadge == null)
        {
            init();
        }

        // Only a strictly positive count is displayed. For example, 3 shows "3", and 0 hides the
        // badge instead of showing "0".
        if (notBuilt > 0)
        {
            _notificationBadge.SetActive(true);
            _notificationText.gameObject.SetActive(true);
            _notificationText.text = notBuilt.ToString();
        }
        else
        {
            _notificationBadge.SetActive(false);
            _notificationText.gameObject.SetActive(false);
        }
    }
}
