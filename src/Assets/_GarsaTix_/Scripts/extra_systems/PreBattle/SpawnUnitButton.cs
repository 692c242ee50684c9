/*
 * Unit version of the spawn button that shows how many units remain and flashes when the count
 * changes. When the item can no longer spawn, changeInNumUnits greys the button out. Otherwise it
 * tints the button blue and schedules a return to white through the GlobalTimePlanner.
 */
using UnityEngine;
using TMPro;

public class SpawnUnitButton : SpawnButton {
	
	protected Regulator _regulator;
	
	private float _coldDown;
	private int _numUnits;
    private Color _colorSaved;
    private int _invokeId;

	private void Awake() {
		_regulator = new Regulator(0.1f, true);
	}

	public override void init (UnitsButtonsManager buttonManager, int index) {
		base.init(buttonManager, index);
		transform.Find("ManaImage").gameObject.SetActive(false);
	}
	
	public override void doAction() {
		
	}

	public override void setSelected(bool selected) {
		base.setSelected(selected);
		
	}

	public void changeInNumUnits(UnitItem ui) {
		
		int numUnits = ui.getNumUnits();
		bool spawnable = ui.canSpawn();
		_numUnits = numUnits;
		setText(_numUnits.ToString());

		if(!spawnable) {
			// The text still shows the count read above, and only the stored count is zeroed. Any
			// pending color timer is also cancelled.
			_numUnits = 0;
			SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
			this.drawColor(Color.gray);
            _colorSaved = Color.gray;
		}
        else 
        {
            drawColor(Color.blue);
            drawToColorInXSeconds(Color.white, 0.02f);

        }
	}

	public void drawToColorInXSeconds(Color color, float seconds)
	{
        _colorSaved = color;
        // The callback reads _colorSaved when it fires, so a later call changes the color it
        // restores. The planner id is kept so changeInNumUnits can cancel the timer.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
                                                                    seconds, new InvokeTimeFinish(drawToColorSaved), seconds).id;
	}

	public void drawToColorSaved()
	{
		this.drawColor(_colorSaved);
	}

	public void setSpriteAbility(Sprite sprite)
	{
	}
	
	public void setSpriteUnselect(Sprite sprite)
	{

	}

}
