/*
 * In play mode, fills the sibling TextMeshProUGUI with the localized text for _autoText on Start,
 * skipping TID_NONE or a missing component, then destroys this component but not its game object.
 */
using UnityEngine;
using TMPro;

public class UIAutomaticText : MonoBehaviour
{
    public TID _autoText;


    bool _autoDestroy = true;


	void Start ()
	{
        if (!Application.isPlaying)
        {
            return;
        }
        TextMeshProUGUI texto = GetComponent<TextMeshProUGUI>();


        if (_autoText != TID.TID_NONE && texto != null)
        {
            string text = TextModel.findByNameAndReplaceLbs(_autoText);
            texto.text  = text;
        }

        if(_autoDestroy)
        {
        Destroy(this);
        }
	}

}
