/*
 * Badge that sets the text of its NameSprite child and can deactivate itself; per-frame updates
 * are off.
 */
using TMPro;
using UnityEngine;

public class HeroLevelBadge:MonoBehaviour{
	void Awake(){
		enabled=false;
		useGUILayout=false;
	}

	public void setNameSprite(string text){
		transform.Search<TextMeshProUGUI>("NameSprite").text=text;
	}

	public void hide(){
		gameObject.SetActive(false);
	}
}
