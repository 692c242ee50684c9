/*
 * Shows up to three earned stars and the destroyed percentage as damage text.
 */
using UnityEngine;

public class EndDialogDamage : MonoBehaviour
{
	private TMPro.TextMeshProUGUI _text;

	private Transform _star1;

	private Transform _star2;

	private Transform _star3;

	public void init()
	{
        this._text = base.transform.Find("Text/Text").GetComponent<TMPro.TextMeshProUGUI>();

        this._star1 = base.transform.Find("StarsCounter/Star01");
        this._star1.gameObject.SetActive(false);

        this._star2 = base.transform.Find("StarsCounter/Star02");
        this._star2.gameObject.SetActive(false);

        this._star3 = base.transform.Find("StarsCounter/Star03");
        this._star3.gameObject.SetActive(false);
	}

	public void updateData(int stars, float percentageDestroyed)
	{
		this.updateStars(stars);
		this.updatePercentageDestroyed(percentageDestroyed);
	}

	/// <summary>
	/// Stars are only switched on here; init is what hides all three.
	/// </summary>
	public void updateStars(int stars)
	{
		if (stars >= 1)
		{
            this._star1.gameObject.SetActive(true);
		}
		if (stars >= 2)
		{
            this._star2.gameObject.SetActive(true);
		}
		if (stars >= 3)
		{
            this._star3.gameObject.SetActive(true);
		}
	}

	public void updatePercentageDestroyed(float percentageDestroyed)
	{
        // The fraction is scaled to a percent and rounded with at least two digits: 0.456 shows
        // "46 % DAMAGE" and 0.05 shows "05 % DAMAGE".
        this._text.text = (percentageDestroyed * 100f).ToString("00.") + " % DAMAGE";
	}
}
