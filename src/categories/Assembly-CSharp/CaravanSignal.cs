/*
 * Shows a status marker over a caravan. The marker stays hidden until the caravan finishes moving,
 * shows a sprite chosen from what the caravan carries, and turns red when the main player has no
 * room for it. Start finds the parent Caravan and the Image and subscribes to caravan events. It
 * also subscribes to the player's gold and food changes, or, for a treasure caravan, to item
 * inventory changes. It then sets the first sprite and hides the object. onDestroyCaravan undoes
 * the subscriptions and runs both from the caravan's destroy event and from Unity's OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CaravanSignal : MonoBehaviour
{
	private Image _image;
	private Caravan _caravan;

	public CaravanSignal ()
	{
	}

	void Start ()
	{
		// Both lookups must succeed before registerAllListeners, which dereferences _caravan at
		// once.
		_caravan = GetComponentInParent<Caravan> ();
		_image = GetComponent<Image> ();
		registerAllListeners ();
		initialGraphic ();
	}

	protected void registerAllListeners ()
	{
		_caravan.OnDestroy += onDestroyCaravan;
		_caravan.OnFinishMovement += onFinishMovement;
		_caravan.OnFinishCollect += onFinishCollect;
		if (!_caravan.isTreasureCaravan()) {
			ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ();
			resourceM.addListener (EResource.GOLD, changeInResource);
			resourceM.addListener (EResource.FOOD, changeInResource);
		} else {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnItemChange += changeInInventory;
		}
	}

	private void initialGraphic ()
	{
		if (_caravan.isTreasureCaravan ()) {
			string spriteName = "gui_chest_signal";
			Sprite sp = SpriteCache.Instance.getGUISprite (spriteName);
			_image.sprite = sp;
			_image.SetNativeSize ();
		} else {
			checkResourceGraphic ();
		}
		// Hiding deactivates this GameObject; the subscribed handlers still run, and
		// onFinishMovement makes it active again.
		setShow (false);
	}

	private void checkResourceGraphic ()
	{
		string spriteName = string.Empty;
		// Picks a sprite by which loot amounts are nonzero: gold, food and gems; gold and food;
		// gold alone; or food alone. When neither gold nor food is carried, the gem sprite is used
		// whatever the gem amount. Example: gold 50 and food 0 gives gui_collect_gold_signal.
		if (_caravan.getResourceLoot (EResource.GOLD) != 0) {
			if (_caravan.getResourceLoot (EResource.FOOD) != 0) {
				if (_caravan.getResourceLoot (EResource.GEMS) != 0) {
					spriteName = "gui_collect_food_gold_gem_signal";
				} else {
					spriteName = "gui_collect_food_gold_signal";
				}
			} else {
				spriteName = "gui_collect_gold_signal";
			}
		} else {
			if (_caravan.getResourceLoot (EResource.FOOD) != 0) {
				spriteName = "gui_collect_food_signal";
			} else {
				spriteName = "gui_collect_gem_signal";
			}
		}
		Sprite sp = SpriteCache.Instance.getGUISprite (spriteName);
		_image.sprite = sp;
		_image.SetNativeSize ();
		// Refreshes the colour right after the sprite changes; changeInResource ignores both
		// arguments.
		changeInResource (0, 0);
	}


	private void setShow (bool showSignal)
	{
		gameObject.SetActive (showSignal);
	}

	private void setGraphic (Sprite sp)
	{
		_image.sprite = sp;
	}

	private void setColor (Color color)
	{
		if (_image.color != color) {
			_image.color = color;
		}
	}

	private void onFinishMovement ()
	{
		setShow (true);
	}

	private void onDestroyCaravan ()
	{
		setShow (false);
		// If the persistent singleton is null, nothing is unsubscribed. Removing a handler that
		// was never added is a no-op, so the inventory unsubscribe needs no treasure check and a
		// second call does no harm.
		if (Singleton<DataPersistent>.Instance != null) {
			ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ();
			if (_caravan != null && !_caravan.isTreasureCaravan()) {
				resourceM.removeListener (EResource.GOLD, changeInResource);
				resourceM.removeListener (EResource.FOOD, changeInResource);
			}
			Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnItemChange -= changeInInventory;
			if (_caravan != null) {
				_caravan.OnDestroy -= onDestroyCaravan;
				_caravan.OnFinishMovement -= onFinishMovement;
				_caravan.OnFinishCollect -= onFinishCollect;
			}
		}
	}

	void OnDestroy ()
	{
		onDestroyCaravan ();
	}

	private void onFinishCollect ()
	{
		if (!_caravan.isBeingRemoved()) {
			checkResourceGraphic ();
		}
	}

	private void changeInResource (int current, int max)
	{
		ResourceManager resourceM = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ();
		Dictionary<EResource, bool> resoMap = new Dictionary<EResource, bool> ();
		// Builds a fullness map for the seven enum values 0 to 6.
		for (int i = 0; i < 7; i++) {
			EResource eReso = (EResource)i;
			resoMap.Add (eReso, resourceM.isFull (eReso));
		}
		bool isNotFull = true;
		// Gems are skipped, and the loop stops at the first other looted resource whose store is
		// not full. Example: gold full and food not full gives white; both full gives red;
		// gem-only loot keeps the initial true and gives white.
		foreach (KeyValuePair<EResource, int> pair in _caravan.getLoots()) {
			if (pair.Key == EResource.GEMS) {
				continue;
			}
			if (resoMap.TryGetValue (pair.Key, out isNotFull)) {
				isNotFull = !isNotFull;
				if (isNotFull) {
					break;
				}
			}
		}
		if (isNotFull) {
			setColor (Color.white);
		} else {
			setColor (Color.red);
		}
	}

	private void changeInInventory (int index, Item item)
	{
		if (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().isFull ()) {
			setColor (Color.red);
		} else {
			setColor (Color.white);
		}
	}
}
