/*
 * Singleton holding game-wide values: a version constant, a tutorial flag, a store link string and
 * the selected Language.
 */
using UnityEngine;

public class GameInfo : Singleton<GameInfo> {
	
	public const string gameVersion = "0.0.6";

	[HideInInspector]
	public bool playingTutorial;
	
	public string marketDir = "market://details?id=com.pelritorsoftware.wargrounds";

	[HideInInspector]
	public Language gameLanguage;

	public enum Language {
		EN,
		FR,
		DE,
		ES,
		IT,
		NL,
		NO,
		PT,
		TR
	}
}
