/*
 * Tests of the home battle map that move the camera with simulated drags, select a building by
 * tapping it, and place a new building bought from the shop. lookAt pans until a world point sits
 * at the screen centre, and tapWorld or tapCell then hit it. nav reads the building type stored in
 * a navigation grid cell.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BattleMapWorldTests : GameTest
{
    static readonly Vector2 ScreenCenter = new Vector2(Screen.width / 2, Screen.height / 2);

    static Vector2 screenPos(Vector2 worldPos) { return Camera.main.WorldToScreenPoint(worldPos); }

    static void lookAt(Vector2 worldPos)
    {
        // The drag repeats until the target is within one pixel of the centre. Each press is
        // clamped to 10 pixels inside the screen edges. For example, on an 800x600 screen with an
        // offset of (700, -50), the press is at (790, 250), and dragging back to the centre pulls
        // the target toward it.
        for (Vector2 offset = screenPos(worldPos) - ScreenCenter; offset.magnitude > 1f; offset = screenPos(worldPos) - ScreenCenter)
        {
            Vector2 step = new Vector2(Mathf.Clamp(offset.x, -ScreenCenter.x + 10, ScreenCenter.x - 10), Mathf.Clamp(offset.y, -ScreenCenter.y + 10, ScreenCenter.y - 10));
            Input.mouse(0, true, ScreenCenter + step);
            UnityHost.runFrame();
            Input.mousePosition = ScreenCenter;
            frames(2);
            Input.mouse(0, false, ScreenCenter);
            UnityHost.runFrame();
        }
    }

    static BaseGameEntity entity(int id) { return Singleton<EntityManager>.Instance.getEntityFromID(id); }

    static int nav(int x, int y) { return Singleton<BattleMap>.Instance.map.navGrid.getValue(x, y); }

    [Fact]
    public void aTapOnABuildingSelectsItSoItBlinksWithItsNameAndLevelOverIt()
    {
        boot();
        Building townHall = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];
        BuildingGraphic graphic = townHall.GetComponentInChildren<BuildingGraphic>();
        GUIManager gui = Singleton<GUIManager>.Instance;

        lookAt(townHall.getCenter());
        tapWorld(townHall.getCenter());

        Assert.True(townHall.getController().isSelected());
        Assert.True(graphic.isBlink());
        // Finds the shared name label bound to the town hall. It must show the localized name and
        // be visible.
        BHUDNameParent name = Array.Find(gui._sharedBHUDNameText, n => n.getBattleMapEntity() == townHall);
        Assert.Equal(TextModel.findByNameAndReplaceLbs(townHall.buildingModel.getNameTID()), name._bHUDName.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(name._bHUDName.isVisible());
        Assert.Contains(gui._sharedBHUDLevelText, l => l.getBattleMapEntity() == townHall);

        // A tap on a cell two to the left of the town hall deselects it. This hides the label,
        // stops the blink, and removes its level label.
        tapCell(new Point(townHall.cell.x - 2, townHall.cell.y));

        Assert.False(townHall.getController().isSelected());
        Assert.False(graphic.isBlink());
        Assert.False(name._bHUDName.isVisible());
        Assert.DoesNotContain(gui._sharedBHUDLevelText, l => l.getBattleMapEntity() == townHall);
    }

    [Fact]
    public void aNewBuildingFromTheShopGoesOnTheFirstFreeCellsInsideTheLimitsAndNotOnATrap()
    {
        LimitSpace limit = Constants.BUILDING_LIMIT_SPACE;
        // Moves the first entry of the served state's bm.t list onto the limit's minimum corner.
        // The new wall then expects the next free spot, one big tile over in x.
        boot(servedWith(state =>
        {
            state["bm"]["t"][0]["x"] = limit.minX.ToString();
            state["bm"]["t"][0]["y"] = limit.minY.ToString();
        }));
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        int gold = resources.getCurrentValue(EResource.GOLD);
        BuildingModel wall = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_WALL, 1);

        Singleton<BuildingManager>.Instance.createNewEntity(wall);
        Building placed = (Building)Singleton<GUIManager>.Instance.getCurrentEntity();
        Assert.Equal(new Point(limit.minX + Constants.SMALL_TILE_PER_BIG_TILE, limit.minY), placed.cell);

        EventSystem.Tap(Singleton<GUIManager>.Instance._sharedConstructionButtons._acceptButton.gameObject);

        Assert.Contains(placed, battleMap.getAllBuidings());
        Assert.Same(placed, entity(placed.getID()));
        // An offset of (3, 3) from the wall's cell falls inside its footprint, so the nav grid
        // there holds the wall's type.
        Assert.Equal((int)TID.TID_BUILDING_WALL, nav(placed.cell.x + 3, placed.cell.y + 3));
        // The build cost is charged only after the accept button is tapped.
        Assert.Equal(gold - wall.BuildCost, resources.getCurrentValue(EResource.GOLD));
    }
}
