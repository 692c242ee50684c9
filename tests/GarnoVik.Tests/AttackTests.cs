/*
 * End-to-end tests that drive the attack scene through its HUD and check game state, HUD labels
 * and the commands sent to the server. Each test boots the game, starts an attack on node
 * "pve_gold_1", then taps HUD buttons or map cells and uses frames(condition, limit) to advance
 * frames until a condition holds. The static helpers resolve the singletons again on every access,
 * so they follow whatever scene is current. text reads a TextMeshPro label by its transform path
 * under the HUD. deployed counts attacker units already placed on the map.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AttackTests : GameTest
{
    /// <summary>
    /// Recomputed on every access rather than cached, so it reflects the HUD of the attack that is
    /// currently loaded.
    /// </summary>
    static AttackGUIManager hud { get { return Singleton<AttackGUIManager>.Instance; } }
    /// <summary>
    /// Walks BattleMap to its attack manager on each use, so a new battle after a scene load is
    /// picked up.
    /// </summary>
    static BattleController battle { get { return Singleton<BattleMap>.Instance.getAttackManager().getBattleController(); } }

    static string text(string path)
    {
        return hud.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    static void tapHUD(string path)
    {
        EventSystem.Tap(hud.transform.Find(path).gameObject);
    }

    static int deployed()
    {
        // Only units with a non-negative cell x are counted as deployed.
        return Singleton<BattleMap>.Instance.getAttackerTeam().getUnits().Count(u => u.cell.x >= 0);
    }

    // on the edge of the battle map, far from the defender's buildings
    static readonly Point DeployCell = new Point(20, 25);

    /// <summary>
    /// Covers the whole loop: attack, deploy, end the battle early, return to the big map, and
    /// collect the caravan carrying the loot at home.
    /// </summary>
    [Fact]
    public void attackingAPVENodeFromTheBigMapEndsWithTheReportAndBringsTheLootHome()
    {
        boot();
        attack("pve_gold_1");
        Assert.True(Singleton<SceneManager>.Instance.isAttack());
        var defender = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo();
        Assert.Equal("pve_gold_1", defender.getPlayerID());
        Assert.Equal(defender.getPlayerLevel().ToString(), text("HUD/Texts/Defender/LevelPlayerText/Text"));
        Assert.NotEmpty(Singleton<BattleMap>.Instance.getDefenderTeam().getBuildings());

        // A condition that never holds makes frames run out its 60-frame budget, so the pre-battle
        // countdown must have gone down by then.
        int preBattleSec = battle.getBattleInfo().getCurSec();
        frames(() => false, 60);
        Assert.True(battle.getBattleInfo().getCurSec() < preBattleSec);
        Assert.Equal(TimeUtils.getTimeString(battle.getBattleInfo().getCurSec()), text("PreBattle/PreBattleTime/Text"));

        // Ten taps use up the footman stock, as the label reading "0" shows. The first deploy
        // starts the battle and swaps the PreBattle panel for AttackingHUD.
        tapHUD("UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        for (int i = 0; i < 10; i++)
            tapCell(DeployCell);
        Assert.Equal(10, deployed());
        Assert.Equal("0", text("UnitsButtonsManager/List/SpawnTID_FOOTMAN/Text"));
        Assert.True(battle.isBattleStarted());
        Assert.True(hud.transform.Find("AttackingHUD").gameObject.activeSelf);
        Assert.False(hud.transform.Find("PreBattle").gameObject.activeSelf);

        Assert.True(frames(() => battle.getBattleInfo().getCurPercentageDestroyed() > 0, 3000));
        float destroyed = battle.getBattleInfo().getCurPercentageDestroyed();
        // The percentage label is the destroyed fraction times 100, rounded and padded to two
        // digits. For example, 0.07 gives "07%" and 0.5 gives "50%".
        Assert.Equal((destroyed * 100f).ToString("00") + "%", text("HUD/StarCounter/Text/Text"));

        // The first tap only turns the button into a confirmation, and the battle is still
        // running. The second tap ends the battle.
        tapHUD("HUD/EndBattleButton");
        Assert.Equal("Are You Sure?", text("HUD/EndBattleButton/Text"));
        Assert.False(battle.isBattleEnded());
        tapHUD("HUD/EndBattleButton");
        Assert.True(frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 100));
        BattleInfo result = battle.getBattleInfo();
        // The header reads Victory exactly when at least one star was earned.
        Assert.Equal(result.getCurStars() > 0 ? "Victory" : "Defeat", text("EndDialog/Dialog/Header/Text"));
        Assert.Equal((result.getCurPercentageDestroyed() * 100f).ToString("00") + "%", text("EndDialog/Dialog/Content/StarCounter/Text/Text"));
        int gold = result.getCurResourceReward(EResource.GOLD);
        int food = result.getCurResourceReward(EResource.FOOD);
        Assert.True(gold > 0);
        Assert.Equal(gold.ToString(), text("EndDialog/Dialog/Content/Loot/List/GoldCounter/Text"));
        Assert.Equal("+" + result.getCurExtraLootPerStarReward(EResource.GOLD), text("EndDialog/Dialog/Content/Loot/List/GoldCounter/BonusText"));
        // Matches the start of the JSON command whose "c" field is the numeric code of EndBattle.
        Assert.True(frames(() => serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.EndBattle + "\""), 300));

        tapHUD("EndDialog/Dialog/Footer/Exit");
        // Exit leaves the attack scene. AttackGUIManager is gone and the attacking units are
        // moving back to their origin.
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600));
        Assert.Null(GameObject.Find("AttackGUIManager"));
        Assert.Equal(BigMapMoveInfo.MoveState.GoToOrigin, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys().getMoveInfo().moveState);
        string home = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        // Single requires exactly one resource move between the node and home, and fails on zero
        // or on several.
        BigMapResourceMoveInfo caravan = Singleton<BigMap>.Instance.getMoveController().getMovesThatInvolve("pve_gold_1", home).OfType<BigMapResourceMoveInfo>().Single();
        // The caravan carries the base reward plus the per-star bonus for both gold and food.
        Assert.Equal(gold + result.getCurExtraLootPerStarReward(EResource.GOLD), caravan.goldReward);
        Assert.Equal(food + result.getCurExtraLootPerStarReward(EResource.FOOD), caravan.foodReward);
        Assert.True(frames(() => serverGot("socket DebugCreateMove {\"i\":\"" + caravan.moveID + "\""), 300));

        Assert.Equal(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell(), caravan.dest);
        goHome();
        CaravanManager caravans = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        Assert.DoesNotContain(caravans.getCaravans(), c => c.getID() == caravan.moveID);
        // Half a second per frame lets the caravan appear within 200 frames. The step is put back
        // to 1/30 afterwards so the later waits run at normal speed.
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(() => caravans.getCaravans().Any(c => c.getID() == caravan.moveID), 200));
        UnityHost.frameStep = 1f / 30f;

        Caravan cart = caravans.getCaravans().Single(c => c.getID() == caravan.moveID);
        Assert.Equal(caravan.goldReward, cart.getResourceLoot(EResource.GOLD));
        Assert.Equal(caravan.foodReward, cart.getResourceLoot(EResource.FOOD));
        GameObject signal = cart.transform.Find("Signal").gameObject;
        // The signal is tapped only once the cart has stopped and shows it.
        Assert.True(frames(() => !cart.isMoving() && signal.activeSelf, 300));
        ResourceManager stores = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        int storedGold = stores.getCurrentValue(EResource.GOLD);
        EventSystem.Tap(signal);
        // Storage is capped at its maximum. For example, max 1000, stored 900 and a reward of 300
        // gives 1000.
        Assert.Equal(Math.Min(stores.getMaxValue(EResource.GOLD), storedGold + caravan.goldReward), stores.getCurrentValue(EResource.GOLD));
        // The collect command carries the caravan's move id as its argument.
        Assert.True(frames(() => serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.CollectCaravan + "\",\"a\":\"" + caravan.moveID + "\""), 300));
    }

    [Fact]
    public void scoutingANodeShowsItsBaseWithoutDeploying()
    {
        boot();
        // The extra argument starts a scout rather than an attack. The scout shows the defender's
        // base with no unit buttons, no pre-battle panel and no end-battle button image.
        attack("pve_gold_1", true);
        Assert.True(Singleton<SceneManager>.Instance.isScout());
        Assert.Equal("pve_gold_1", Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID());
        Assert.NotEmpty(Singleton<BattleMap>.Instance.getDefenderTeam().getBuildings());
        Assert.False(hud.transform.Find("PreBattle").gameObject.activeSelf);
        Assert.Equal(0, hud.transform.Find("UnitsButtonsManager/List").childCount);
        Assert.False(hud.transform.Find("HUD/EndBattleButton").GetComponent<UnityEngine.UI.Image>().enabled);

        // A tap on the deploy cell in scout mode places nothing and does not start a battle.
        tapCell(DeployCell);
        frames(() => false, 60);
        Assert.Equal(0, deployed());
        Assert.False(battle.isBattleStarted());

        tapHUD("HUD/MapButton");
        Assert.True(frames(() => Singleton<SceneManager>.Instance.isBigMapScene() && Singleton<BigMap>.Instance.bigMapOpen, 600));
        // The scouting units, not the attack units, are sent back to their origin.
        Assert.Equal(BigMapMoveInfo.MoveState.GoToOrigin, Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys().getMoveInfo().moveState);
    }

    [Fact]
    public void unitsAndSpellsDeployWhereTheRulesAllowAndAreRefusedWithTheirMessage()
    {
        boot();
        attack("pve_gold_1");
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        Building townHall = battleMap.getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL)[0];

        tapHUD("UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        // The town hall's own cell is refused. Nothing is placed and the battle stays unstarted.
        tapCell(townHall.cell);
        Assert.Equal(0, deployed());
        Assert.False(battle.isBattleStarted());
        Assert.Contains("You cannot deploy here.", messages());

        // There are eleven taps but only ten footmen, so the last tap produces the out-of-stock
        // message.
        for (int i = 0; i < 11; i++)
            tapCell(DeployCell);
        Assert.Equal(10, deployed());
        Assert.Contains("No troops of this kind left. Choose another troop.", messages());
        tapHUD("UnitsButtonsManager/List/SpawnTID_ARCHER");
        for (int i = 0; i < 5; i++)
            tapCell(DeployCell);
        // After five archers all fifteen troops are out, so one more footman tap reports that
        // every troop is deployed.
        tapHUD("UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        tapCell(DeployCell);
        Assert.Equal(15, deployed());
        Assert.Contains("All your troops are deployed.", messages());

        AttackItems items = battleMap.getAttackManager().getAttackItems();
        int mana = items.getCurrentMana();
        int hitPoints = townHall.hitPoints;
        tapHUD("UnitsButtonsManager/List/SpawnTID_SPELL_EARTH_QUAKE");
        // The spell model is looked up at the level of the item just selected, so this must follow
        // the tap on the spell button.
        SpellModel earthquake = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, items.getItemSelected().getLevel());
        tapCell(townHall.cell);
        // One cast deducts ManaCost, and the counter shows remaining/total.
        Assert.Equal(mana - earthquake.ManaCost, items.getCurrentMana());
        Assert.Equal((mana - earthquake.ManaCost) + "/" + items.getTotalMana(), text("HUD/ManaCounter/Text"));
        Assert.Equal(Color.red, hud.transform.Find("UnitsButtonsManager/List/SpawnTID_SPELL_EARTH_QUAKE/Text").GetComponent<TMPro.TextMeshProUGUI>().color);
        // Damage lands a few frames after the cast and equals BuildingDamage exactly.
        Assert.True(frames(() => townHall.hitPoints < hitPoints, 60));
        Assert.Equal(hitPoints - earthquake.BuildingDamage, townHall.hitPoints);

        // A second cast on the same cell is refused for lack of mana, and mana stays unchanged.
        tapCell(townHall.cell);
        Assert.Equal(mana - earthquake.ManaCost, items.getCurrentMana());
        Assert.Contains("Not enough mana.", messages());
    }

    [Fact]
    public void aTacticalQueryAnswersAFreeCellFromWhereTheUnitReachesItsTarget()
    {
        boot();
        attack("pve_gold_1");
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        tapHUD("UnitsButtonsManager/List/SpawnTID_FOOTMAN");
        tapCell(DeployCell);
        tapCell(DeployCell);
        // The two footmen just deployed, in deploy order.
        Unit[] footmen = battleMap.getAttackerTeam().getUnits().Where(u => u.cell.x >= 0).ToArray();
        Building goldMine = battleMap.getAllBuidingsByType(TID.TID_BUILDING_GOLD_MINE)[0];
        Point pivot = goldMine.getBlockingPivotCell();

        Point first, second;
        // Each claim must succeed, and the two claimed cells must differ. Both must let a unit of
        // footmen[0]'s size reach the gold mine's footprint from its blocking pivot, and neither
        // may be obstructed on the nav grid.
        Assert.True(footmen[0].claimTacticalPosition(goldMine, out first));
        Assert.True(footmen[1].claimTacticalPosition(goldMine, out second));
        foreach (Point cell in new[] { first, second })
        {
            Assert.True(footmen[0].convatRangeBehavior.isTargetAttackable(cell, footmen[0].cellsCollW, footmen[0].cellsCollH, pivot, goldMine.cellsCollW, goldMine.cellsCollH));
            Assert.False(GridExtensions.areCellsObstructed(battleMap.map.navGrid, cell.x, cell.y, footmen[0].cellsCollW, footmen[0].cellsCollH, TID.ANY));
        }
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void starsFollowThePartDestroyedAndEachStarAddsTheLootOfTheNodesLevelAndCapturesTheNode()
    {
        boot();
        attack("pve_gold_1");
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        BattleInfo info = battle.getBattleInfo();
        // The per-star loot comes from the level of the last visited node and is shown before the
        // battle.
        int perStar = PVEResourceLootPerStarModel.getResourceLootPerStar(Singleton<BigMap>.Instance.getLastVisitedNodeInfo().model.Level);
        Assert.Equal("Res per Stars " + perStar, text("PreBattle/ResourcePerStar/Text"));
        // The loop iterates over a list copied before any building is hit, and walls and army
        // camps are left out. Each building is destroyed by sending a hit equal to its remaining
        // hit points.
        foreach (Building building in battleMap.getAllBuidings().Where(b => b.buildingModel.TID != TID.TID_BUILDING_WALL && b.buildingModel.TID != TID.TID_BUILDING_ARMY_CAMP).ToList())
        {
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, -1, building.getID(), MessageType.Msg_TakeHitPoints, building.hitPoints);
            float destroyed = info.getCurPercentageDestroyed();
            // The star thresholds are 0.5, 0.75 and 1.0 of the part destroyed. For example, 0.8
            // gives 2 stars, so Star01 and Star02 are shown and Star03 is hidden.
            int stars = destroyed >= 1f ? 3 : destroyed >= 0.75f ? 2 : destroyed >= 0.5f ? 1 : 0;
            Assert.Equal(stars, info.getCurStars());
            for (int i = 1; i <= 3; i++)
                Assert.Equal(i <= stars, hud.transform.Find("HUD/StarCounter/Stars/Star0" + i).gameObject.activeSelf);
        }

        // Destroying everything counted ends the battle on its own, without the end button.
        Assert.True(battle.isBattleEnded());
        Assert.True(frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 100));
        // Three stars add three times the per-star loot to both gold and food.
        Assert.Equal(3 * perStar, info.getCurExtraLootPerStarReward(EResource.GOLD));
        Assert.Equal(3 * perStar, info.getCurExtraLootPerStarReward(EResource.FOOD));
        Assert.Equal("Victory", text("EndDialog/Dialog/Header/Text"));
        Assert.Equal("+" + 3 * perStar, text("EndDialog/Dialog/Content/Loot/List/FoodCounter/BonusText"));
        string me = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        // The node update sent to the server must name the main player in its "c" object.
        Assert.True(frames(() => serverGot("socket NodeUpdate {\"n\":{\"fct\":"), 300));
        Assert.True(serverGot("\"c\":{\"i\":\"" + me + "\""));
    }

    [Fact]
    public void withoutADeployTheCountdownStartsTheBattleAndTheTimerEndsIt()
    {
        boot();
        attack("pve_gold_1");
        // The frame step is raised to half a second so the countdown and the battle timer run out
        // within the frame budgets.
        UnityHost.frameStep = 0.5f;
        Assert.True(frames(battle.isBattleStarted, 100));
        Assert.True(hud.transform.Find("AttackingHUD").gameObject.activeSelf);
        // The timer must show exactly "2m 0s" at some frame after the battle starts.
        Assert.True(frames(() => text("AttackingHUD/TimeCounter/Text") == "2m 0s", 200));
        Assert.False(battle.isBattleEnded());
        Assert.True(frames(() => hud.transform.Find("EndDialog").gameObject.activeSelf, 400));
        // With no units deployed nothing is destroyed, so the battle ends in a zero-star Defeat.
        Assert.Equal(0, battle.getBattleInfo().getCurStars());
        Assert.Equal("Defeat", text("EndDialog/Dialog/Header/Text"));
        Assert.True(frames(() => serverGot("{\"cmd\":{\"c\":\"" + (int)GarnoVik.Game.CMD.EndBattle + "\""), 300));
    }
}
