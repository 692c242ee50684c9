/*
 * Text that, on Start in play mode, loads localized text for autoText and then makes its Outline
 * and Shadow effects match the outline and shadow flags, adding missing ones and destroying
 * unwanted ones. Because Outline derives from Shadow, the shadow search has to skip Outline
 * entries to find a plain drop shadow.
 */
using UnityEngine;

public class UIAutomaticTextShawoAndOutline : UnityEngine.UI.Text
{
    public TID autoText;

    public bool shadow;
    public bool outline;
    public float outlineFactor = 2;

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (autoText != TID.TID_NONE)
        {
            text = TextModel.findByNameAndReplaceLbs(autoText);
        }

		UnityEngine.UI.Outline outLine = gameObject.GetComponentInChildren<UnityEngine.UI.Outline>();
		if(outline)
		{
			if (!outLine)
			{
				outLine = gameObject.AddComponent<UnityEngine.UI.Outline>();
			}
			
			outLine.effectColor = Color.black;
			// With outlineFactor 2, the black outline sits 2 units out on both axes.
			outLine.effectDistance = Vector2.one* outlineFactor;
		}
		else
		{
			if (outLine)
			{
				Transform tr = this.transform;
				string PATH = string.Empty;
				while (tr != null)
				{
					PATH = (tr.name + " / " + PATH);
					tr = tr.parent;
				}
				Destroy(outLine);
			}
		}

		
		UnityEngine.UI.Shadow ShadowOutline = null;
		// An Outline destroyed just above is still returned here, since Destroy only takes effect
		// at the end of the frame.
		UnityEngine.UI.Shadow[] ShadowOutlines = gameObject.GetComponentsInChildren<UnityEngine.UI.Shadow>();
        // With one effect, it is used only if it is not an Outline; with more, only the first two
        // are compared.
        if (ShadowOutlines.Length == 1 && !(ShadowOutlines[0] is UnityEngine.UI.Outline))
        {
            ShadowOutline = ShadowOutlines[0];
        }
        if (ShadowOutlines.Length > 1)
        {
            if (ShadowOutlines[0] is UnityEngine.UI.Outline)
            {
                ShadowOutline = ShadowOutlines[1];
            }
            if (ShadowOutlines[1] is UnityEngine.UI.Outline)
            {
                ShadowOutline = ShadowOutlines[0];
            }
        }

		if(shadow)
		{
			if (!ShadowOutline)
			{
				ShadowOutline = gameObject.AddComponent<UnityEngine.UI.Shadow>();
			}
			
			ShadowOutline.effectColor = Color.black;
			// Offset (0,-4) puts the shadow 4 units below the text.
			ShadowOutline.effectDistance = Vector2.up * (-4);
		}
		else
		{
			if (ShadowOutline && !(ShadowOutline is UnityEngine.UI.Outline))
			{
				Transform tr = this.transform;
				string PATH = string.Empty;
				while (tr != null)
				{
					PATH = (tr.name + " / " + PATH);
					tr = tr.parent;
				}
				
				Destroy(ShadowOutline);
			}
		}


    }
}
