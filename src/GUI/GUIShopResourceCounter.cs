/*
 * Shows the main player's current amount of one resource in a label, starting at 0 and updated
 * through a listener registered once the main player is loaded.
 */
using UnityEngine;
using TMPro;

public class GUIShopResourceCounter : MonoBehaviour 
{
	public EResource _resource;

	private TextMeshProUGUI _currentResourceText;

	void Awake()
	{
		_currentResourceText = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
		_currentResourceText.text = "0";

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handleOnPlayerWasLoaded;
	}

	private void handleOnPlayerWasLoaded(Player p, bool isMainPlayer)
	{
		// Loads of other players are ignored.
		if (isMainPlayer)
		{
			ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			resourceM.addListener(_resource, changeValues);
		}
	}

	public void changeValues(int currentValue, int maxValue)
	{
		// The maximum value is not shown.
		_currentResourceText.text = currentValue.ToString("0.");
	}

	void OnDestroy()
	{
		// Unsubscribes only while the DataPersistent singleton still exists.
		if (Singleton<DataPersistent>.Instance != null)
		{
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeValues);
		}
	}
}
