/// <summary>
/// Describes one visual and sound effect row, and gives fixed names for common effects as string
/// constants. A row combines a sprite sheet or particle emitter, camera shake, layer, attach,
/// looping and targeting flags, and a sound with its volume and pitch. It also carries a second
/// low-end sound with its own volume and pitch.
/// </summary>
public class EffectModel : BaseModel<EffectModel> {

	/// <summary>
	/// Values are exact text with spaces included, so "Building Complete" and "BuildingComplete"
	/// are different strings.
	/// </summary>
	public const string TrainingFinished = "TrainingFinished";
	public const string ManaTrainingFinished = "ManaTrainingFinished";
	public const string BuildingComplete = "Building Complete";
	public const string BoostStart = "Boost Start";
	public const string EXPGain = "EXP Gain";
	public const string EXPLevelUp = "EXP Level Up";
	public const string GenericPickUp = "Generic Pick Up";
	public const string ScoutPickUp = "Scout Pick Up"; // CUSTOM
	public const string GenericPlacing = "Generic Placing";
	public const string StartBuilding = "Start Building";
	public const string BuildingDestroyed = "Building Destroyed";
	public const string Moving = "Moving";
	public const string IllegalPosition = "Illegal Position";
	public const string GenericHit = "Generic Hit";
	public const string GUIButtonEffect = "GUIButtonEffect"; // CUSTOM
	public const string CollectCaravanTreasure = "CollectCaravanTreasure";// CUSTOM	
	public const string WinBattle = "WinBattle";// CUSTOM	
	public const string LostBattle = "LostBattle";// CUSTOM	
	public const string PreBattle = "PreBattle";// CUSTOM	
	public const string Battle = "Battle";// CUSTOM	
	public const string Village = "Village";// CUSTOM	
	public const string CaravanArrived = "Caravan Arrived"; // CUSTOM
	public const string ErrorMsg = "Error Msg"; // CUSTOM
	public const string UnitMarch = "Unit March";
	public const string UnitArrived = "Unit Arrived";
	
	// Quest effects
	public const string QuestPickUp = "Quest Pick Up";
	public const string QuestComplete = "Quest Complete";
	public const string OpenTreasureBox = "Open treasure Box";
	public const string RouletteSpin = "Roulette Spin";
	public const string WinItem = "Win Item";

	// Custom
	public string Name;
	public string SpriteSheet;
	public string ExportName;
	public string ParticleEmitter;
	public int CameraShake;
	public bool AttachToParent;
	public bool Looping;
	public string IsoLayer;
	public bool Targeted;
	public int SoundMaxCount;
	public string Sound;
	public int Volume;
	public int Pitch;
	/// <summary>
	/// These three fields mirror Sound, Volume and Pitch as a separate sound set.
	/// </summary>
	public string LowEndSound;
	public int LowEndVolume;
	public int LowEndPitch;
	public string SoundCategory;
	public bool IsLoadedStream;

	public EffectModel() {

	}
}
