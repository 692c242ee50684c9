/*
 * Badge that starts hidden and shows or hides itself, setting its NotificationText child's text
 * only when shown.
 */
using UnityEngine;
using TMPro;

public class NotificationBadge : MonoBehaviour
{
    void Awake()
    {
        setVisible(false);
    }

    public void setVisible( bool visible, string text )
    {
        if(visible)
            setText(text);
        setVisible(visible);
    }

    public void setVisible( bool visible)
    {
        transform.setVisibleRecursive(visible);
    }

    public void setText( string text)
    {
        transform.Search<TextMeshProUGUI>("NotificationText").text = text;
    }
}
