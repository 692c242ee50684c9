/*
 * Extends the building graphic with four wall connector sprites that follow the wall's colour,
 * sort order and upgrade level. The connectors are found by child name in init. Each override
 * calls the base version before updating them, so blinking and colour resets reach the connectors
 * too.
 */
using UnityEngine;

/// <summary>
/// Adds more graphic info to BuildingGraphic
/// This graphic is created, apart from its attached image graphic,
/// if the building is a Wall.
/// </summary>
public class BuildingWallGraphic : BuildingGraphic {

	private SpriteRenderer topWallConnector;
	private SpriteRenderer rightWallConnector;
	private SpriteRenderer bottomWallConnector;
	private SpriteRenderer leftWallConnector;

    public override void init(BattleMapGameEntity entity) {
		// Looked up before base.init runs, so the connector fields are set before any listener
		// registered there can fire.
		topWallConnector = transform.Search<SpriteRenderer>("TopWallConnectorSprite");
		rightWallConnector = transform.Search<SpriteRenderer>("RightWallConnectorSprite");
		bottomWallConnector = transform.Search<SpriteRenderer>("BottomWallConnectorSprite");
		leftWallConnector = transform.Search<SpriteRenderer>("LeftWallConnectorSprite");
		base.init(entity);
	}

    protected override void blink(bool blink) {
        base.blink(blink);
		setAllSameColor();
    }
    
    public override void finishUpgrade(bool ok) {
        base.finishUpgrade(ok);
        if (ok) {
            Building building = (Building)(this._battleMapEntity);
            // Connector names carry the building level: for example, level 3 gives
            // defense_wall_hor_connector_lvl3 and defense_wall_ver_connector_lvl3. Both are looked
            // up in the atlas file of the base export name.
            string wallMidName = "defense_wall_ver_connector_lvl" + building.buildingModel.Level;
            string wallHorName = "defense_wall_hor_connector_lvl" + building.buildingModel.Level;

            SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(building.buildingModel.ExportNameBase);
            Sprite spriteResultHor = SpriteCache.Instance.spriteFrameByName(wallHorName, spriteInfo.fileName);
            Sprite spriteResultVer = SpriteCache.Instance.spriteFrameByName(wallMidName, spriteInfo.fileName);
            // Top and bottom take the horizontal connector, left and right the vertical one.
            this.topWallConnector.sprite = spriteResultHor;
            this.bottomWallConnector.sprite = spriteResultHor;
            this.rightWallConnector.sprite = spriteResultVer;
            this.leftWallConnector.sprite = spriteResultVer;
        }
    }

	protected override void resetBlink() {
		base.resetBlink();
		setAllSameColor();
	}
	
	public override void checkLayer() {
		this.setAllSameLayerName();
	}
	
	public override void setLayeringName(string layer) {
		base.setLayeringName (layer);
		this.setAllSameLayerName();
	}

	/* sortingOrder */
	public override void setSoringOrder(int order) {
		base.setSoringOrder(order);
		// Left and top connectors draw one order behind the wall, right and bottom one order in
		// front.
		leftWallConnector.sortingOrder = order - 1;
		bottomWallConnector.sortingOrder = order + 1;
		topWallConnector.sortingOrder = order - 1;
		rightWallConnector.sortingOrder = order + 1;
	}
	
	/* wall connectors set color to the wall color */
	private void setAllSameColor() {
		// Copies the wall's current tint, so it must run after the base changes the colour.
		this.leftWallConnector.color = bottomWallConnector.color = topWallConnector.color = rightWallConnector.color = _spriteRender.color;
	}

	private void setAllSameLayerName() {
	}

	public void showTopWallConnector(bool show) {
		topWallConnector.enabled = show;
	}

	public void showRightWallConnector(bool show) {
		rightWallConnector.enabled = show;
	}

	public void showBottomWallConnector(bool show) {
		bottomWallConnector.enabled = show;
	}

	public void showLeftWallConnector(bool show) {
		leftWallConnector.enabled = show;
	}
	
	public void showAllWallConnectors(bool show) {
		topWallConnector.enabled = 
			rightWallConnector.enabled = 
				bottomWallConnector.enabled = 
					leftWallConnector.enabled = show;
	}

    public override void setDestroyedGraphic() {
        base.setDestroyedGraphic();
        // A destroyed wall hides every connector.
        this.topWallConnector.enabled = false;
        this.rightWallConnector.enabled = false;
        this.bottomWallConnector.enabled = false;
        this.leftWallConnector.enabled = false;
    }
}
