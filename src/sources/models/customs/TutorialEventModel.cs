/// <summary>
/// Holds tutorial step rows: up to three texts, display flags, image, music and sound names, a
/// start delay, start and end dependency strings, and whether a tap advances the text. The string
/// constants hold Name values so callers can refer to particular steps by constant. Each must equal
/// its Name cell exactly, including case and spacing, e.g. the capital C in "Chose".
/// </summary>
public class TutorialEventModel : BaseModel<TutorialEventModel>
{	// data from the Excel columns (must match excel column name)

	public const string	BATTLE_CAGED_OLD_GUY_1			= "Battle Caged old guy 1";
	public const string	BIG_MAP_OLD_GUY_1_THANK_YOU		= "Big map old guy 1 thank you";
	public const string	BIG_MAP_OLD_GUY_2_PREPARE_IN_VILLAGE	= "Big map old guy 2 prepare in village";
	public const string	VILLAGE_OLD_GUY_1_COLLECT_CARAVAN	= "Village old guy 1 collect caravan";
	public const string	VILLAGE_OLD_GUY_2_TRAIN_ARMY		= "Village old guy 2 train army";
	public const string	VILLAGE_OLD_GUY_3_RECHARGE_MANA		= "Village old guy 3 recharge mana";
	public const string VILLAGE_OLD_GUY_4_BUILD_TOWER		= "Village old guy 4 build tower";
	public const string VILLAGE_OLD_GUY_5_CHOSE_A_NAME		= "Village old guy 5 Chose a name";

	public const string TID_ENDING_TUTORIAL_1			=	"Finish tutorial 1";

	public string Name;
	public string TutorialText1;
	public string TutorialText2;
	public string TutorialText3;
	public bool Darken;
	public string OldGuyImage;
	public string RightAlignTextBox;
	public string TutorialMusic;
	public string TutorialSound;
	public int StartDelay;
	public string DependenciesStart;
	public string DependenciesEnd;
	public bool TapForNextText;
}
