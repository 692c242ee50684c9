/*
 * Runs the game's guided tutorial as a sequence of step components, with a shared set of overlay
 * widgets that every step uses. Start finds the step components and the screen and world widgets,
 * hides everything, and scales the design-space offsets to the device. It then resumes from the
 * step number saved in SaveSys. The battle step begins when the scene manager raises
 * OnBattleMapSceneWasLoaded. Each onFinish handler disables its step, passes on the list of hidden
 * HUD objects, schedules the next step through GlobalTimePlanner and saves the new step number.
 * Clicks are routed to whichever step is enabled, and finishAllTutorialDelayed restores the HUD
 * and destroys the tutorial.
 */
using GarnoVik.Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TutorialDirector : Singleton<TutorialDirector> {

	// NUMEROS DE EVENTOS(PARTES) DEL TUTORIAL
	public const int TUTORIAL_FINISHED = 10;
	/// <summary>
	/// Saved step values: Start treats the default 0 and 1 as a fresh run, while 2 to 5 resume
	/// through initStep. Any other value, including TUTORIAL_FINISHED, only does the lookups and
	/// the hiding.
	/// </summary>
	public const int TUTORIAL_STEP_BATTLE = 1; // Initial tutorial
	public const int TUTORIAL_STEP_VILLAGE = 2; // Train army
	public const int TUTORIAL_STEP_VILLAGE_RECHARGE_MANA = 3; // Recahrge mana
	public const int TUTORIAL_STEP_VILLAGE_BUILD_TOWER = 4; // Build tower
	public const int TUTORIAL_STEP_VILLAGE_SET_NAME = 5; // Set Player name

	/// <summary>
	/// Reference resolution that the step offsets were authored for. It must be non-zero, because a
	/// zero divisor gives an infinite or NaN scale factor in Start.
	/// </summary>
	public float _refX;
	public float _refY;
	/// <summary>
	/// Screen-to-reference scale factors. Start overwrites them before they are used, so any
	/// inspector value is discarded.
	/// </summary>
	public float RX;
	public float RY;

	/// <summary>
	/// Step components that live on this same GameObject. Each one's enabled flag marks the active
	/// step, and that flag drives both the tutorialIs checks and the click routing.
	/// </summary>
	private TutorialBattle _battle;
	private TutorialBigMap _bigMap;
	private TutorialVillageTrainArmy _villageTrainArmy;
	private TutorialVillageRechargeMana _villageRechargeMana;
	private TutorialVillageBuildTower _villageBuildTower;
	private TutorialVillageSetNameTutorial _villageSetName;
	private TutorialVillageEndingTutorial _villageEndingTutorial;

	/// <summary>
	/// Overlay widgets that Start resolves under the GUI node and the sibling WorldGUI node. The
	/// show and set helpers below only delegate to them.
	/// </summary>
	private TutorialGUI _background;
	private TutorialGUI _text;
	private TutorialGUI _textRight;
	private TutorialGUI _textBox;
	private TutorialGUI _oldGuyTutorial;
	private TutorialGUI _oldGuyTutorialCaged;
	private TutorialGUI _arrow;
	private TutorialGUI _arrowWorld;
	private TutorialGUI _oldGuyRightTutorial;
	private TutorialGUI _textBoxRight;
	private TutorialGUI _handScreen;
	private TutorialGUI _hand;
	private TutorialGUI _handSwipe01;
	private TutorialGUI _handSwipe02;
	private TutorialGUI _handSwipe03;
	private TutorialGUI _floatingText;
	private TutorialGUI _handSpell;

	/// <summary>
	/// Holds the resolved text between setText and its delayed callback. A second setText that runs
	/// before the delay ends overwrites it, so the pending callback shows the newer text.
	/// </summary>
	private string _textToAdd;

	private TutorialSetNameDialog _setNameDialog;
	private Text _userName;
	/// <summary>
	/// Tells which TutorialText field setText reads next. Values 1 to 3 select a field, and 4 means
	/// the current event's texts are used up. The left and right boxes share this counter.
	/// </summary>
	private int _textNum;

	// Lista de objetos de las gui que habia que esconder, para hacer disableTutorial
	private List<GameObject> _objectsToEnableGUI;
	// lista de los objetos de la escena y subnescena que se esconden, para hacer disableTutorial
	private List<GameObject> _objectsToEnable;

	// Array de loot de caravanas
	private Dictionary<EResource, int> _dictionary;


	/// <summary>
	/// Marks the game as playing the tutorial before anything else, so that flag is already set
	/// while the lookups below run.
	/// </summary>
	void Start() {
		Singleton<GameInfo>.Instance.playingTutorial = true;

		_battle = gameObject.GetComponent<TutorialBattle>();
		// Each step starts disabled so that no step's own update logic or click handling runs
		// until the director starts it.
		_battle.enabled = false;
		_bigMap = gameObject.GetComponent<TutorialBigMap>();
		_bigMap.enabled = false;
		_villageTrainArmy = gameObject.GetComponent<TutorialVillageTrainArmy>();
		_villageTrainArmy.enabled = false;
		_villageRechargeMana = gameObject.GetComponent<TutorialVillageRechargeMana>();
		_villageRechargeMana.enabled = false;
		_villageBuildTower = gameObject.GetComponent<TutorialVillageBuildTower>();
		_villageBuildTower.enabled = false;
		_villageSetName = gameObject.GetComponent<TutorialVillageSetNameTutorial>();
		_villageSetName.enabled = false;
		_villageEndingTutorial = gameObject.GetComponent<TutorialVillageEndingTutorial>();
		_villageEndingTutorial.enabled = false;

		// The GUI node may sit under the parent or the grandparent. If neither has one, the first
		// gui.Find call below throws a NullReferenceException.
		Transform gui = transform.parent.Find( "GUI" );
		if (gui == null)
		{
			gui = transform.parent.parent.Find( "GUI" );
		}

		// The background gets no init call here. onStartTutorial later activates it directly and
		// makes it transparent.
		_background = gui.Find( "Background" ).GetComponent<TutorialGUI>();
		_text = gui.Find( "Images/TextBox/Text" ).GetComponent<TutorialGUI>();
		_text.init();
		_textRight = gui.Find( "Images/TextBoxRight/Text" ).GetComponent<TutorialGUI>();
		_textRight.init();
		_textBox = gui.Find( "Images/TextBox" ).GetComponent<TutorialGUI>();
		_textBox.init();
		_oldGuyTutorial = gui.Find( "Images/oldGuy" ).GetComponent<TutorialGUI>();
		_oldGuyTutorial.init();
		_oldGuyTutorialCaged = gui.Find( "Images/oldGuyCaged" ).GetComponent<TutorialGUI>();
		_oldGuyTutorialCaged.init();
		_arrow = gui.Find( "Images/arrow" ).GetComponent<TutorialGUI>();
		_arrow.init();
		_handScreen = gui.Find( "Images/Hand" ).GetComponent<TutorialGUI>();
		_handScreen.init();
		_handSpell = gui.Find( "Images/HandSpell" ).GetComponent<TutorialGUI>();
		_handSpell.init();
		_floatingText = gui.Find( "Images/FloatingText" ).GetComponent<TutorialGUI>();
		_floatingText.init();
		_textBoxRight = gui.Find( "Images/TextBoxRight" ).GetComponent<TutorialGUI>();
		_textBoxRight.init();
		_oldGuyRightTutorial = gui.Find( "Images/oldGuyRight" ).GetComponent<TutorialGUI>();
		_oldGuyRightTutorial.init();

		// World-space widgets live under the parent's WorldGUI node, not under the GUI node.
		_arrowWorld = transform.parent.Find( "WorldGUI/arrow" ).GetComponent<TutorialGUI>();
		_arrowWorld.init();
		_hand = transform.parent.Find( "WorldGUI/Hand" ).GetComponent<TutorialGUI>();
		_hand.init();
		_handSwipe01 = transform.parent.Find( "WorldGUI/HandSwipe01" ).GetComponent<TutorialGUI>();
		_handSwipe02 = transform.parent.Find( "WorldGUI/HandSwipe02" ).GetComponent<TutorialGUI>();
		_handSwipe03 = transform.parent.Find( "WorldGUI/HandSwipe03" ).GetComponent<TutorialGUI>();
		
		_setNameDialog = gui.Find( "TutorialSetNameDialog" ).GetComponent<TutorialSetNameDialog>();
		_userName = _setNameDialog.transform.Find( "Dialog/Content/InputField/Text" ).GetComponent<Text>();

		// Forced hiding with zero delay, so no widget shows before a step asks for it.
		hideAll();

		// Se inicilizaron las posiciones usando la resolucion de android y asi las mismas son modificadas en función de la resolucion del dispositivo
		RX = Screen.width/_refX;
		RY = Screen.height/_refY;

		// This must run after RX and RY are set. It scales the stored values in place, so calling
		// it twice would scale them twice.
		modAllPublicVars();
		// A missing key gives 0, which is a fresh run. A stored value that is not numeric makes
		// int.Parse throw a FormatException.
		int stepNumber = int.Parse( SaveSys.getString( "TUTURIAL_STEPS", "0" ) );
		// On a fresh run every step is only initialized. The battle itself starts later, in
		// onStartTutorial, once the battle map scene has loaded.
		if (stepNumber <= TUTORIAL_STEP_BATTLE) {
			_battle.init();
			_bigMap.init();
			_villageTrainArmy.init();
			_villageRechargeMana.init();
			_villageBuildTower.init();
			_villageSetName.init();
			_villageEndingTutorial.init();
		} else {
			// Resuming: the village steps are set up for the saved step, but the battle
			// subscription below is still added.
			initStep(stepNumber);
		}

		/* Fix para que en vez de ejecutarlo en el awake, se ejecute cuando carga la escena del scriptboot */
		Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded += onStartTutorial;
	}

	/// <summary>
	/// Each case initializes the resumed step and every later step, but none of the earlier ones.
	/// It hides the HUD items suited to that step, hands the list to the step so they can be
	/// restored later, and then starts the step. A step with no matching case does nothing.
	/// </summary>
	private void initStep(int step) {
		switch ( step ) {
		// Entrenamiento del ejercito
			case TUTORIAL_STEP_VILLAGE:
				_villageTrainArmy.init();
				
				hideGUIElements(TUTORIAL_STEP_VILLAGE);
				_villageTrainArmy.setGUIObjects(_objectsToEnableGUI);
				TutorialEventModel ev_model_army = TutorialEventModel.FindByName("Village old guy 3 recharge mana", 1);
				// The train-army step starts after the StartDelay of the event model looked up
				// here, not straight away.
				SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), ev_model_army.StartDelay, new InvokeTimeFinish(new Battle(_villageTrainArmy.startTrainArmy)), ev_model_army.StartDelay); // Start del siguiente paso del prototutorial

				_villageRechargeMana.init();
				_villageBuildTower.init();
				_villageSetName.init();
				_villageEndingTutorial.init();
				break;
			// Recarga de magia
			case TUTORIAL_STEP_VILLAGE_RECHARGE_MANA:
				// The list built here replaces _objectsToEnableGUI, and the same list is handed to
				// the step.
				hideGUIElements(TUTORIAL_STEP_VILLAGE_RECHARGE_MANA);
				_villageRechargeMana.setGUIObjects(_objectsToEnableGUI);

				_villageRechargeMana.init();
				_villageBuildTower.init();
				_villageSetName.init();
				_villageEndingTutorial.init();
				// This case and the next two start their step straight away, with no delay from
				// the time planner.
				_villageRechargeMana.startRechargeMana();
				break;
			// Constuir torre
			case TUTORIAL_STEP_VILLAGE_BUILD_TOWER:
				hideGUIElements(TUTORIAL_STEP_VILLAGE_BUILD_TOWER);
				_villageBuildTower.setGUIObjects(_objectsToEnableGUI);

				_villageBuildTower.init();
				_villageSetName.init();
				_villageEndingTutorial.init();

				_villageBuildTower.startBuildTower();
				break;
			// Añadiir nombre
			case TUTORIAL_STEP_VILLAGE_SET_NAME:
				hideGUIElements(TUTORIAL_STEP_VILLAGE_SET_NAME);
				_villageSetName.setGUIObjects(_objectsToEnableGUI);

				_villageSetName.init();
				_villageEndingTutorial.init();

				_villageSetName.startSetName();
				break;
		}
	}
	/// <summary>
	/// Multiplies x by RX and y by RY and leaves z unchanged. Because Vector3 is a struct, each
	/// value is copied into aux, changed, and then written back. Example: (100, 50, 0) with RX =
	/// 1.5 and RY = 2 becomes (150, 100, 0).
	/// </summary>
	private void modAllPublicVars() {
		// Modificamos si estan mal los objetos que estan en pantalla, les hacemos una regla de 3 siendo M la resolucion de android
		// y la constante es la resolucion del dispositivo, de esta manera obtenemos la posicion apra la resolucion especifica
		Vector3 aux;

		aux = _battle._arrowPosOnBarbarianIcon;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_battle._arrowPosOnBarbarianIcon = aux;

		aux = _battle._arrowMovOnBarbarianIcon;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_battle._arrowMovOnBarbarianIcon = aux;

		aux = _battle._arrowPosOnLightingSpell;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_battle._arrowPosOnLightingSpell = aux;

		aux = _battle._arrowMovOnLightingSpell;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_battle._arrowMovOnLightingSpell = aux;
		
		// The big-map and village offsets are scaled the same way as the battle ones.
		aux = _bigMap._offsetHomeArrow;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_bigMap._offsetHomeArrow = aux;
		
		aux = _villageTrainArmy._arrowPosOnBarbarianButton;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageTrainArmy._arrowPosOnBarbarianButton = aux;
		
		aux = _villageTrainArmy._arrowPosOnFinishNowButton;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageTrainArmy._arrowPosOnFinishNowButton = aux;
		
		aux = _villageTrainArmy._posTextBarbarianButtonOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageTrainArmy._posTextBarbarianButtonOffset = aux;

		aux = _villageTrainArmy._handScreenOffsetOnBarrackOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageTrainArmy._handScreenOffsetOnBarrackOffset = aux;

		aux = _villageRechargeMana._arrowRechargeManaPosOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageRechargeMana._arrowRechargeManaPosOffset = aux;

		aux = _villageRechargeMana._arrowRechargeManaMovOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageRechargeMana._arrowRechargeManaMovOffset = aux;

		aux = _villageBuildTower._arrowShopButtonPosOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowShopButtonPosOffset = aux;

		aux = _villageBuildTower._arrowShopButtonMovOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowShopButtonMovOffset = aux;

		aux = _villageBuildTower._arrowDefenseButtonPosOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowDefenseButtonPosOffset = aux;

		aux = _villageBuildTower._arrowDefenseButtonMovOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowDefenseButtonMovOffset = aux;

		aux = _villageBuildTower._arrowTowerButtonPosOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowTowerButtonPosOffset = aux;

		aux = _villageBuildTower._arrowTowerButtonMovOffset;
		aux.Set( aux.x * RX, aux.y * RY, aux.z );
		_villageBuildTower._arrowTowerButtonMovOffset = aux;
	}

	/// <summary>
	/// The step thresholds add up: a lower step hides more items. Step 3 hides the mana counter,
	/// the builder counter, the exp counter, the texts and the shop button, plus the set that is
	/// always hidden. Step 5 hides only the set that is always hidden. If a path is missing, Find
	/// returns null and the .gameObject access throws.
	/// </summary>
	public void hideGUIElements(int currentStep){
		// A new list replaces the old one, so objects hidden by an earlier call are no longer
		// tracked here.
		_objectsToEnableGUI = new List<GameObject>();
		GameObject elem;

		// Steps 0 to 2 also hide the resource counters, so the first village steps see no
		// resources.
		if(currentStep <= TUTORIAL_STEP_VILLAGE) {
			// Punto de prueba: escondemos los contadores de recursos
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/GoldCounter" ).gameObject;
			elem.SetActive( false );
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/GemsCounter" ).gameObject;
			elem.SetActive( false );
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/FoodCounter" ).gameObject;
			elem.SetActive( false );
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/PoblationCounter" ).gameObject;
			elem.SetActive( false );
			_objectsToEnableGUI.Add( elem );
		}
		
		if(currentStep <= TUTORIAL_STEP_VILLAGE_RECHARGE_MANA) {
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/ManaCounter" ).gameObject;
			elem.SetActive(false);
			_objectsToEnableGUI.Add( elem );
		}
		
		if(currentStep <= TUTORIAL_STEP_VILLAGE_BUILD_TOWER) {
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/BuilderCounter" ).gameObject;
			elem.SetActive(false);
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/ExpCounter" ).gameObject;
			elem.SetActive(false);
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Texts" ).gameObject;
			elem.SetActive(false);
			_objectsToEnableGUI.Add( elem );
			elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/ShopButton" ).gameObject;
			elem.SetActive(false);
			_objectsToEnableGUI.Add( elem );
		}

		// Items from here on are hidden for every step, whatever its number.
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Counters/ShieldCounter" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add( elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/MapButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add( elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/GoToVillage" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add( elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/BattleLogButton" ).gameObject;
		elem.SetActive(false);
		_objectsToEnableGUI.Add( elem );
        elem = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/SettingButton").gameObject;
		elem.SetActive(false);
		_objectsToEnableGUI.Add(elem);
		elem = Singleton<GUIManager>.Instance.transform.Find("HUD/Buttons/GoToSectorButton").gameObject;
		elem.SetActive(false);
		_objectsToEnableGUI.Add(elem);
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/QuestGuyButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add(elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/MarchButtons" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add(elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/QuestLogButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add(elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/QuestCompletedLogButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add(elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/InventoryButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add( elem );
		elem = Singleton<GUIManager>.Instance.transform.Find( "HUD/Chat" ).gameObject;
		elem.SetActive(false);
		_objectsToEnableGUI.Add(elem);
	}

	public void showOldGuyImage(bool show, float delay = 0){
		_oldGuyTutorial.show(show, delay);
	}

	public void showOldGuyRightImage(bool show, float delay = 0){
		_oldGuyRightTutorial.show(show, delay);
	}

	public void flipOldGuyImage(bool original = false){
		_oldGuyTutorial.flip(original);
	}

	public void showOldGuyCagedImage(bool show, float delay = 0){
		_oldGuyTutorialCaged.show(show, delay);
	}
	
	public void flipOldGuyCagedImage(bool original = false){
		_oldGuyTutorialCaged.flip(original);
	}

	public void showTextBox(bool show, float delay = 0, bool force = false) {
		_textBox.show(show, delay, force);
	}

	public void showTextBoxRight(bool show, float delay = 0, bool force = false) {
		_textBoxRight.show(show, delay, force);
	}

	/// <summary>
	/// Toggles the GameObject directly, without going through TutorialGUI.show. Showing it resets
	/// the counter so the next setText starts at TutorialText1.
	/// </summary>
	public void showText(bool show, float delay = 0) {
		_text.gameObject.SetActive(show);
		if(show) {
			_textNum = 1;
		}
	}

	public void showTextRight(bool show, float delay = 0) {
		_textRight.gameObject.SetActive(show);
		if(show) {
			_textNum = 1;
		}
	}

	/// <summary>
	/// Shows the next of up to three texts of the named event in the left or right box, with a
	/// delay. If the target box is inactive, it is activated and the counter restarts at 1. The
	/// method returns false once all three texts are used, or when the next one is empty. An empty
	/// text also sets the counter to 4, so later calls fail until a show resets it. Example: the
	/// first call shows text 1 and the counter becomes 2; if TutorialText2 is empty, the next call
	/// returns false.
	/// </summary>
	public bool setText(string TID, float delay = 0, bool right = true) {
		if(right) {
			if(!_textRight.isActiveAndEnabled) {
				showTextRight(true);
				_textNum = 1;
			}
		} else {
			if(!_text.isActiveAndEnabled) {
				showText(true);
				_textNum = 1;
			}
		}
		string text;
		// The event is looked up by its Name property each call, so the counter decides the field
		// but not the event.
		TutorialEventModel ev_model = TutorialEventModel.findByProperty("Name", TID, 1);
		if(_textNum == 1) {
			text = ev_model.TutorialText1;
			_textNum = 2;
		} else if(_textNum  == 2) {
			text = ev_model.TutorialText2;
			_textNum = 3;
		} else if(_textNum  == 3) {
			text = ev_model.TutorialText3;
			_textNum = 4;
		} else {
			return false;
		}
		if(string.IsNullOrEmpty(text)) {
			_textNum = 4;
			return false;
		}
		// The raw field is resolved through TextModel before it is shown.
		text = TextModel.findByNameAndReplaceLbs(text);
	
		// This is stored rather than passed on, because the delayed callbacks take no arguments.
		_textToAdd = text;

		if ( right ) {
			// Both branches defer the change through the time planner. The box only receives the
			// text when the delay ends, and it reads _textToAdd at that moment.
			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), delay, new InvokeTimeFinish (new Battle (setTextRightDelayed)), delay);
		} else {
			SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), delay, new InvokeTimeFinish (new Battle (setTextLeftDelayed)), delay);
		}
		return true;
	}

	private void setTextRightDelayed() {

		_textRight.setText(_textToAdd);
	}

	private void setTextLeftDelayed() {
		_text.setText(_textToAdd);
	}

	public void showBackground(bool show, float delay = 0) {
		_background.show(show, delay);
	}

	public void showArrow(bool show, float delay = 0, bool force = false) {
		_arrow.show(show, delay, force);
	}

	public TutorialGUI getArrowWorld() {
		return _arrowWorld;
	}

	public void showArrowWorld(bool show, float delay = 0, bool force = false) {
		_arrowWorld.show(show, delay, force);
	}

	public void setArrowPosition(Vector3 position) {
		_arrow.setPosition(position);
	}	

	/// <summary>
	/// This cast throws an InvalidCastException if the screen arrow's component is not a
	/// TutorialGUIArrowScreen.
	/// </summary>
	public void setArrowScreenMovement(Vector2 newMov) {
		((TutorialGUIArrowScreen) _arrow).setMovement(newMov);
	}

	/// <summary>
	/// Makes the arrow track the named object with a screen offset, or stop tracking it. The
	/// world-arrow version below works the same way on the world widget.
	/// </summary>
	public void setArrowFollow(bool follow, string objetiveName, Vector3 offset) {
		if(follow) {
			((TutorialGUIArrowScreen) _arrow).followObjetive(objetiveName, offset);
		} else {
			((TutorialGUIArrowScreen) _arrow).stopFollow();
		}
	}

	public void setArrowWorldPosition(Vector3 position) {
		_arrowWorld.setPosition(position);
	}

	public void setArrowWorldFollow(bool follow, string objetiveName, Vector3 offset) {
		if(follow) {
			((TutorialGUIArrowWorld) _arrowWorld).followObjetive(objetiveName, offset);
		} else {
			((TutorialGUIArrowWorld) _arrowWorld).stopFollow();
		}
	}

	public void setArrowWorldMovement(Vector2 newMov) {
		((TutorialGUIArrowWorld) _arrowWorld).setMovement(newMov);
	}

	public void showFloatingText(bool show, float delay = 0, bool force = false) {
		_floatingText.show(show, delay, force);
	}

	public void setFloatingTextPosition(Vector3 position) {
		_floatingText.setPosition(position);
	}

	public void setFloatingTextText(string text) {
		_floatingText.setText(text);
	}

	public void setHandScreenPosition(Vector3 position) {
		_handScreen.setPosition(position);
	}

	public void showHandScreen(bool show) {
		_handScreen.show(show);
	}

	public void setHandPosition(Vector3 position) {
		_hand.setPosition(position);
	}

	public void showHand(bool show) {
		_hand.show(show);
	}

	public void showHandSwipe01(bool show, float delay = 0, bool force = false) {
		_handSwipe01.show(show, delay, force);
	}

	public void showHandSwipe02(bool show, float delay = 0, bool force = false) {
		_handSwipe02.show(show, delay, force);
	}

	public void showHandSwipe03(bool show, float delay = 0, bool force = false) {
		_handSwipe03.show(show, delay, force);
	}

	public void setHandSwipe01Position(Vector3 position) {
		_handSwipe01.setPosition(position);
	}

	public void setHandSwipe02Position(Vector3 position) {
		_handSwipe02.setPosition(position);
	}

	public void setHandSwipe03Position(Vector3 position) {
		_handSwipe03.setPosition(position);
	}

	public void showHandSpell(bool show, float delay = 0, bool force = false) {
		_handSpell.show(show, delay, force);
	}

	public TutorialGUI getBackground() {
		return _background;
	}

	public TutorialGUI getHandSpell() {
		return _handSpell;
	}

	public void startHandAnimation(){
		_hand.startAnimation();
	}

	public void startHandScreenAnimation(){
		_handScreen.startAnimation();
	}

	/// <summary>
	/// Hides every overlay widget with zero delay. By default the hiding is forced, and
	/// onFinishBuildTower and finishAllTutorial pass false.
	/// </summary>
	public void hideAll(bool force = true) {
		_oldGuyTutorialCaged.show(false, 0, force);
		_oldGuyTutorial.show(false, 0, force);
		_textBox.show(false, 0, force);
		_oldGuyRightTutorial.show(false, 0, force);
		_textBoxRight.show(false, 0, force);
		_text.show(false, 0, force);
		_background.show(false, 0, force);
		_arrow.show(false, 0, force);
		_arrowWorld.show(false, 0, force);
		_handScreen.show(false, 0, force);
		_hand.show(false, 0, force);
		_handSwipe01.show(false, 0, force);
		_handSwipe02.show(false, 0, force);
		_handSwipe03.show(false, 0, force);
		_handSpell.show(false, 0, force);
		_floatingText.show(false, 0, force);
	}

	/// <summary>
	/// These checks read only the enabled flags. tutorialIsVillage reports only the train-army
	/// step, not the later village steps.
	/// </summary>
	public bool tutorialIsBattle() {
		return _battle.enabled;
	}

	public bool tutorialIsBigMap() {
		return _bigMap.enabled;
	}

	public bool tutorialIsVillage() {
		return _villageTrainArmy.enabled;
	}


	public TutorialBattle getTutorialBattle() {
		return _battle;
	}

	public TutorialBigMap getTutorialBigMap() {
		return _bigMap;
	}

	public TutorialVillageTrainArmy getTutorialVillage() {
		return _villageTrainArmy;
	}

	public TutorialGUI getTextBox() {
		return _textBox;
	}

	public TutorialGUI getText() {
		return _text;
	}

	public TutorialGUI getHandScreen() {
		return _handScreen;
	}

	public TutorialGUI getOldGuyRight() {
		return _oldGuyRightTutorial;
	}

	/// <summary>
	/// Unsubscribes first, so the battle starts only once per subscription. The background is made
	/// active but fully transparent before startBattle.
	/// </summary>
	public void onStartTutorial() {
		Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded -= onStartTutorial;
		_background.gameObject.SetActive( true );
		Color colorAux = _background.gameObject.GetComponent<Image>().color;
		colorAux.a = 0;
		_background.gameObject.GetComponent<Image>().color = colorAux;
		_battle.startBattle();
	}

	/// <summary>
	/// The first enabled step in this fixed order receives the click. A click during big map does
	/// nothing, and recharge mana is not in the chain.
	/// </summary>
	public void clickInBackground() {
		if(_battle.enabled) {
			_battle.nextText();
		} else if(_bigMap.enabled) {
		} else if(_villageTrainArmy.enabled) {
			_villageTrainArmy.nextText();
		} else if(_villageBuildTower.enabled) {
			_villageBuildTower.nextText();
		} else if(_villageSetName.enabled) {
			_villageSetName.nextText();
		} else if(_villageEndingTutorial.enabled) {
			_villageEndingTutorial.nextText();
		}
	}

	/// <summary>
	/// Text-box clicks advance only the battle, build-tower, set-name and ending steps. During
	/// train army they are ignored here, even though background clicks still reach it.
	/// </summary>
	public void clickInTextBox() {
		if(_battle.enabled) {
			clickInBackground();
		} else if(_villageBuildTower.enabled) {
			clickInBackground();
		} else if(_villageSetName.enabled) {
			clickInBackground();
		} else if(_villageEndingTutorial.enabled) {
			clickInBackground();
		}
	}

	/// <summary>
	/// Same filter as clickInTextBox, applied to clicks on the old-guy image.
	/// </summary>
	public void clickInOldGuy() {
		if(_battle.enabled) {
			clickInBackground();
		} else if(_villageBuildTower.enabled) {
			clickInBackground();
		} else if(_villageSetName.enabled) {
			clickInBackground();
		} else if(_villageEndingTutorial.enabled) {
			clickInBackground();
		}
	}

	/// <summary>
	/// The battle step turns itself off here, and the big-map step starts straight away.
	/// </summary>
	public void onFinishBattle() {
		_battle.enabled = false;
		_bigMap.startBigMap();
	}

	/// <summary>
	/// The list must already exist from an earlier hideGUIElements call, or the Add below throws.
	/// The home button joins the items hidden during the village steps. This handler saves no step
	/// number.
	/// </summary>
	public void onFinishBigMap() {
		_bigMap.finishTutorial();

		GameObject elem =  Singleton<GUIManager>.Instance.transform.Find( "HUD/Buttons/HomeButton" ).gameObject;
		elem.SetActive( false );
		_objectsToEnableGUI.Add( elem );

		_villageTrainArmy.setGUIObjects(_objectsToEnableGUI);

		// Caravanas
		TutorialEventModel ev_model = TutorialEventModel.FindByName("Village old guy 1 collect caravan", 1);
		// The train-army step starts after the delay of the caravan event model.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), ev_model.StartDelay, new InvokeTimeFinish (new Battle (_villageTrainArmy.startTrainArmy)), ev_model.StartDelay);
	}

	/// <summary>
	/// Hands on the list that the train-army step holds, so later steps keep track of the same
	/// hidden objects.
	/// </summary>
	public void onFinishTrainArmy() {
		hideAll();
		_villageTrainArmy.enabled = false;
		_villageRechargeMana.setGUIObjects(_villageTrainArmy.getGUIObjects());

		// recargar mana
		TutorialEventModel ev_model = TutorialEventModel.FindByName("Village old guy 3 recharge mana", 1);
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), ev_model.StartDelay, new InvokeTimeFinish (new Battle (_villageRechargeMana.startRechargeMana)), ev_model.StartDelay);

		// Saves step 3, so a restart resumes at recharge mana through initStep.
		SaveSys.setString( "TUTURIAL_STEPS", TUTORIAL_STEP_VILLAGE_RECHARGE_MANA.ToString() );
	}

	public void onFinishRechargeMana() {
		hideAll();
		// A repeated call still hides the widgets, but it then returns without scheduling the
		// tower step twice or saving again.
		if(!_villageRechargeMana.enabled) {
			return;
		}
		_villageRechargeMana.enabled = false;
		_villageBuildTower.setGUIObjects(_villageRechargeMana.getGUIObjects());

		// Construir la torre magica
		TutorialEventModel ev_model = TutorialEventModel.FindByName("Village old guy 4 build tower", 1);
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), ev_model.StartDelay, new InvokeTimeFinish (new Battle (_villageBuildTower.startBuildTower)), ev_model.StartDelay);

		// Saves step 4, so a restart resumes at building the tower.
		SaveSys.setString( "TUTURIAL_STEPS", TUTORIAL_STEP_VILLAGE_BUILD_TOWER.ToString() );
	}

	public void onFinishBuildTower() {
		_villageBuildTower.enabled = false;
		// Unforced hiding, unlike the default in the two handlers above.
		hideAll(false);
		_villageSetName.enabled = false;
		_villageSetName.setGUIObjects(_villageBuildTower.getGUIObjects());

		// Cambiar de nombre
		TutorialEventModel ev_model = TutorialEventModel.FindByName("Finish tutorial 1", 1);
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), ev_model.StartDelay, new InvokeTimeFinish (new Battle (_villageSetName.startSetName)), ev_model.StartDelay);

		// Saves step 5, so a restart resumes at setting the name.
		SaveSys.setString( "TUTURIAL_STEPS", TUTORIAL_STEP_VILLAGE_SET_NAME.ToString() );
	}

	/// <summary>
	/// Updates the GUI name first, then runs the same path that onFinishSetNameDelayed runs on its
	/// own.
	/// </summary>
	public void onFinishSetName() {
		Singleton<GUIManager>.Instance.setPlayerName(_userName.text);
		onFinishSetNameDelayed();
	}

	public void onFinishSetNameDelayed() {
		// Cambiar de nombre
		_villageSetName.enabled = false;
		// The name is sent to the server as typed, and it is also stored on the local player info.
		GarnoVik.Game.Client.sendCmd( GarnoVik.Game.CMD.ChangeName, _userName.text );
		Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName( _userName.text );

		TutorialEventModel ev_model = TutorialEventModel.FindByName("Finish tutorial 1", 1);
		// Schedules the ending step. The event model supplies the first delay argument, while the
		// last argument is fixed at 1.
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), ev_model.StartDelay, new InvokeTimeFinish(new Battle(_villageEndingTutorial.startEndTutorial)), 1);
		Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName( _userName.text );
	}

	/// <summary>
	/// Hides the widgets unforced, then waits 0.5 seconds before restoring the game state.
	/// </summary>
	public void finishAllTutorial() {
		hideAll(false);
		SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 0.5, new InvokeTimeFinish(new Battle(finishAllTutorialDelayed)), 0.5F);
	}

	public void finishAllTutorialDelayed() {
		
		// Throws if no object named BuildingsButtons exists, or if it lacks the manager component.
		GUIBuildingButtonsManager buttonsManager = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
		buttonsManager.showButtonsForAllBuildings();
		buttonsManager.enableAllButtonFuncionality();
		// Reactivates every tracked HUD object except the five names listed, which stay hidden
		// after the tutorial.
		for(int i = _objectsToEnableGUI.Count - 1; i >= 0; i--) {
			if( _objectsToEnableGUI[i].name.CompareTo( "HomeButton" ) != 0 &&
				_objectsToEnableGUI[i].name.CompareTo( "GoToVillage" ) != 0 &&
				_objectsToEnableGUI[i].name.CompareTo( "GoToSectorButton" ) != 0 &&
				_objectsToEnableGUI[i].name.CompareTo( "InventoryButton" ) != 0 &&
				_objectsToEnableGUI[i].name.CompareTo( "QuestGuyButton" ) != 0 ) {
				_objectsToEnableGUI[i].SetActive( true );
			}
		}
		
		_villageTrainArmy.finishAllTutorial();
		_villageRechargeMana.finishAllTutorial();
		_villageBuildTower.finishAllTutorial();

		// This is cleared before the destroy below, so OnDestroy does not take back the caravan
		// loot on a normal finish.
		Singleton<GameInfo>.Instance.playingTutorial = false;

		SaveSys.setString( "TUTURIAL_STEPS", TUTORIAL_FINISHED.ToString() );
		// Destroys the whole tutorial parent, and this object with it, after two seconds. Saving
		// TUTORIAL_FINISHED first keeps the tutorial from running again.
		Destroy(transform.parent.gameObject, 2);

		Singleton<SceneManager>.instance.OnBattleMapSceneWasLoaded -= onStartTutorial;

		// CUSTOM EVENT
		CustomEventsSystem.sendEvent_tutorial_step10_name();
	}

	public TutorialSetNameDialog getTutorialSetNameDialog() {
		return _setNameDialog;
	}

	/// <summary>
	/// If the tutorial is destroyed while still marked as playing, any caravan loot that was
	/// recorded is taken back. The command sends negated amounts, and a missing resource counts as
	/// 0. Example: 500 gold becomes "-500".
	/// </summary>
	void OnDestroy() {
		if (Singleton<GameInfo>.Instance != null && Singleton<GameInfo>.Instance.playingTutorial) {
			Singleton<GameInfo>.Instance.playingTutorial = false;
			if(_dictionary != null) {
				int gold, food, gems;
				_dictionary.TryGetValue(EResource.GOLD, out gold);
				_dictionary.TryGetValue(EResource.FOOD, out food);
				_dictionary.TryGetValue(EResource.GEMS, out gems);
				Client.sendCmd(GarnoVik.Game.CMD.AddResource, this, 
				               (-gold).ToString(),
				               (-food).ToString(),
				               (-gems).ToString()
				               );
			}
		}
	}

	/// <summary>
	/// Keeps the caller's dictionary itself, not a copy, so later changes by the caller also affect
	/// the amounts that OnDestroy takes back.
	/// </summary>
	public void setCaravanLoot(Dictionary<EResource, int> dictionary) {
		_dictionary = dictionary;
	}

	/// <summary>
	/// Accepts names of 3 to 12 characters inclusive. A shorter or longer name shows the matching
	/// red message, logs an error and returns false. Example: "Al" gives the too-short message, and
	/// a 13-character name gives the too-long one.
	/// </summary>
	public bool checkCorrectNameAndContinue(string text) {
		if( text.Length >= 3 && text.Length <= 12) {
			return true;
		} else if(text.Length < 3) {
			string textB = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
			Singleton<BothGUIManager>.instance.showMessage(textB, Color.red);
		} else if(text.Length > 12) {
			string textC = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_MORE_THAN_12_CHAR);
			Singleton<BothGUIManager>.instance.showMessage(textC, Color.red);
		}
		Debug.LogError("text must have between 3 and 20 characters");
		return false;
	}
}
