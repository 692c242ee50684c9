/*
 * Spell version of the spawn button. In replays it hides the mana image, amount text and down
 * image, and it draws its background at a reduced size.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnSpellButton : SpawnButton {

	public override void init (UnitsButtonsManager buttonManager, int index) {
		
		base.init(buttonManager, index);
		if (Singleton<SceneManager>.Instance.isReplay()) {
			transform.Find("ManaImage").gameObject.SetActive(false);
			_textAmount.gameObject.SetActive(false);
			transform.Find("downImage").gameObject.SetActive(false);

		}
	}

	public override void setBackroundSprite(Sprite sprite) {
		base.setBackroundSprite(sprite);
		RectTransform rect = transform.Find("WhiteImage").GetComponent<RectTransform>();

		// Each call multiplies the current size by 0.9, so two calls on a 100 by 100 image leave
		// it at 81 by 81.
		rect.sizeDelta = rect.sizeDelta * 0.9F;
	}

	public override void doAction() {
		Debug.Log("spell");
	}
}
