/*
 * Checks spells, unit placement and one trap in a battle against the pve_combat node of a fixture
 * state loaded from spells.json. deploy taps a spawn button and then a map cell. deployUnit also
 * picks out the one unit that the deploy added. seconds() advances in-game time in half-second
 * frames and always puts the step back to 1/30 s. Most tests read durations and damage from the
 * level-1 spell or trap model, so the checks follow the data instead of fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SpellTests : GameTest
{
    void attackTheNode(TID equip = TID.TID_NONE)
    {
        boot(Path.Combine(Repository, "tests", "GarnoVik.Tests", "data", "combat", "spells.json"));
        // Puts the spell in the last slot, index MAX_SPELLS_EQUIPPED - 1, before the attack
        // starts; TID_NONE skips this.
        if (equip != TID.TID_NONE) Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().equipSpell(equip, SpellEquipped.MAX_SPELLS_EQUIPPED - 1);
        attack("pve_combat");
    }

    static BattleMap battleMap { get { return Singleton<BattleMap>.Instance; } }

    static void deploy(TID item, Point cell)
    {
        // The tap result is not checked, and no frames run between the button tap and the cell
        // tap.
        EventSystem.Tap(Singleton<AttackGUIManager>.Instance.transform.Find("UnitsButtonsManager/List/Spawn" + item).gameObject);
        tapCell(cell);
    }

    static Unit deployUnit(TID unit, Point cell)
    {
        // Lists the units already placed, so the unit added by the deploy can be told apart.
        List<Unit> onMap = battleMap.getAttackerTeam().getUnits().Where(u => !u.isSpawning()).ToList();
        deploy(unit, cell);
        // Single throws unless exactly one new placed unit appears.
        return battleMap.getAttackerTeam().getUnits().Single(u => !u.isSpawning() && !onMap.Contains(u));
    }

    /// <summary>
    /// Takes the first building of the type; indexing throws if the map has none.
    /// </summary>
    static Building building(TID tid) { return battleMap.getAllBuidingsByType(tid)[0]; }

    static List<Unit> onMap(TID unit) { return battleMap.getAttackerTeam().getUnits().Where(u => u.unitModel.TID == unit && !u.isSpawning()).ToList(); }

    static void seconds(float sec)
    {
        UnityHost.frameStep = 0.5f;
        // The condition is never true, so all sec*2 frames run. The cast truncates: 2.7 s gives 5
        // frames, which is 2.5 s.
        frames(() => false, (int)(sec * 2));
        UnityHost.frameStep = 1f / 30f;
    }

    [Fact]
    public void summonDogsPutsItsDogsOnTheCellForTheirTime()
    {
        attackTheNode();
        SpellModel dogs = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_SUMMON_DOGS, 1);
        Point cell = new Point(30, 150);
        deploy(TID.TID_SPELL_SUMMON_DOGS, cell);
        List<Unit> summoned = onMap(TID.TID_DOG);
        Assert.Equal(dogs.MaxUnits, summoned.Count);
        Assert.All(summoned, dog => Assert.Equal(cell, dog.cell));
        // One second before the end all dogs are alive; two seconds later all are dead.
        seconds(dogs.UnitDuration - 1);
        Assert.All(summoned, dog => Assert.True(dog.isAlive()));
        seconds(2);
        Assert.All(summoned, dog => Assert.False(dog.isAlive()));
        // Dogs running out does not end the battle.
        Assert.False(battleMap.getAttackManager().getBattleController().isBattleEnded());
    }

    [Fact]
    public void earthquakeDamagesTheBuildingItIsCastOn()
    {
        attackTheNode(TID.TID_SPELL_EARTH_QUAKE);
        SpellModel earthquake = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1);
        Building storage = building(TID.TID_BUILDING_MANA_STORAGE);
        Building spellHouse = building(TID.TID_BUILDING_SPELL_HOUSE);
        deploy(TID.TID_SPELL_EARTH_QUAKE, storage.cell);
        seconds(earthquake.StartDelay + earthquake.DurationActive + 1);
        // Damage is applied exactly once over the whole active time, and the nearby spell house
        // takes none.
        Assert.Equal(storage.buildingModel.Hitpoints - earthquake.BuildingDamage, storage.hitPoints);
        Assert.Equal(spellHouse.buildingModel.Hitpoints, spellHouse.hitPoints);
    }

    [Fact]
    public void undetectableBuildingHidesTheBuildingsAroundTheCellForItsTime()
    {
        attackTheNode();
        SpellModel spell = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNDETECTABLE_BUILDING, 1);
        Building storage = building(TID.TID_BUILDING_GOLD_STORAGE);
        Building townHall = building(TID.TID_BUILDING_TOWN_HALL);
        // Cast on the storage's blocking pivot cell; the town hall stays detectable.
        deploy(TID.TID_SPELL_UNDETECTABLE_BUILDING, storage.getBlockingPivotCell());
        seconds(spell.StartDelay + 1);
        Assert.False(storage.isDetectable());
        Assert.True(townHall.isDetectable());
        seconds(spell.DurationActive);
        Assert.True(storage.isDetectable());
    }

    [Fact]
    public void attackBuildingSendsTheUnitsAroundAgainstTheBuilding()
    {
        attackTheNode();
        Building townHall = building(TID.TID_BUILDING_TOWN_HALL);
        Building storage = building(TID.TID_BUILDING_GOLD_STORAGE);
        // The savage stands 5 cells from the spell's cell.
        Unit savage = deployUnit(TID.TID_SAVAGE, new Point(84, 100));
        deploy(TID.TID_SPELL_ATTACK_BUILDING, new Point(79, 100));
        Assert.True(frames(() => townHall.hitPoints < townHall.buildingModel.Hitpoints, 600));
        // The unit targets the town hall and leaves the storage alone.
        Assert.Equal(townHall, savage.getTargetSys().getTarget());
        Assert.Equal(storage.buildingModel.Hitpoints, storage.hitPoints);
    }

    [Fact]
    public void moveToAreaSendsTheUnitsAroundToItsCell()
    {
        attackTheNode();
        Unit footman = deployUnit(TID.TID_FOOTMAN, new Point(30, 150));
        Point area = new Point(30, 155);
        deploy(TID.TID_SPELL_MOVE_TO_AREA, area);
        // The footman walks the 5 cells until its cell equals the spell's.
        Assert.True(frames(() => footman.cell == area, 600));
    }

    [Fact]
    public void unitTransformTurnsTheEnemyUnitsInItsAreaIntoChickensForItsTime()
    {
        attackTheNode(TID.TID_SPELL_UNIT_TRANSFORM);
        SpellModel spell = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_UNIT_TRANSFORM, 1);
        // Counts only placed defenders of a type, leaving out those still spawning.
        Func<TID, List<Unit>> defenders = tid => battleMap.getDefenderTeam().getUnits().Where(u => u.unitModel.TID == tid && !u.isSpawning()).ToList();
        List<Unit> guardians = defenders(TID.TID_GUARDIAN);
        Assert.Equal(3, guardians.Count);
        deploy(TID.TID_SPELL_UNIT_TRANSFORM, building(TID.TID_BUILDING_DEFENSE_ARMY).getCenterCell());
        seconds(spell.StartDelay + 1);
        Assert.Equal(guardians.Count, defenders(TID.TID_CHICKEN).Count);
        Assert.Empty(defenders(TID.TID_GUARDIAN));
        seconds(spell.UnitDuration);
        Assert.Empty(defenders(TID.TID_CHICKEN));
        // After the spell's time the same three guardian objects are back, alive and placed.
        Assert.All(guardians, guardian => Assert.True(guardian.isAlive() && !guardian.isSpawning()));
    }

    [Fact]
    public void theChickenTrapTurnsTheUnitSteppingOnItIntoAChickenForItsTime()
    {
        attackTheNode();
        Trap trap = battleMap.getAllTraps()[0];
        Unit footman = deployUnit(TID.TID_FOOTMAN, new Point(121, 152));
        // While the footman is a chicken it counts as spawning.
        Assert.True(frames(() => footman.isSpawning(), 300));
        // The trap is used up when it fires.
        Assert.False(trap.isAlive());
        Unit chicken = onMap(TID.TID_CHICKEN).Single();
        Point chickenCell = chicken.cell;
        // The chicken appears within the trap's DamageRadius of the trap's center.
        Assert.True(TileUtils.insideRangeEllipse(trap.getCenterCell(), 1, 1, chickenCell, 1, 1, trap.trapModel.DamageRadius, Comparation.lessOrEqual));
        seconds(trap.trapModel.Duration - 1);
        Assert.True(chicken.isAlive() && footman.isSpawning() && footman.isAlive());
        // Within 60 frames of the trap's time ending, the footman is back.
        Assert.True(frames(() => !footman.isSpawning(), 60));
        // It returns on the chicken's cell, and the chicken is removed from the team.
        Assert.Equal(chickenCell, footman.cell);
        Assert.DoesNotContain(chicken, battleMap.getAttackerTeam().getUnits());
        Assert.Empty(onMap(TID.TID_CHICKEN));
    }
}
