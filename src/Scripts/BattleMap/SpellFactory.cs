/*
 * Creates spells under a container from one prefab, which is loaded on first use. Each call
 * attaches a Spell component whose class is chosen from the model's TID, assigns the target
 * building, and then calls init with the world, model and cell.
 */
using UnityEngine;

public class SpellFactory
{
    private BattleMap _world;
    private Transform _container;
    private GameObject _spellRef;

    public SpellFactory(BattleMap world, Transform container)
    {
        _world = world;
        _container = container;
    }

    public Spell createSpell(SpellModel spellModel, Point cell, bool fromTrap, Building targetBuilding = null, int targetID = 0)
    {
        if (_spellRef == null)
        {
            _spellRef = Resources.Load<GameObject>(ResourcePaths.spellRefPath);
        }
        GameObject spellGO = Object.Instantiate(_spellRef);
        spellGO.name = spellModel.Name;
        spellGO.transform.SetParent(_container);

        Spell spell = (Spell)spellGO.AddComponent(spellClass(spellModel.TID));
        // The target building is assigned before init runs.
        spell.setTargetBuilding(targetBuilding);
        spell.init(_world, spellModel, cell);
        return spell;
    }

    /// <summary>
    /// Summon-dogs uses the same class as the unit spawner; any TID not listed here gets the base
    /// Spell.
    /// </summary>
    private static System.Type spellClass(TID tid)
    {
        switch (tid)
        {
            case TID.TID_SPELL_UNDETECTABLE_BUILDING:
                return typeof(UndetectectableBuildingSpell);
            case TID.TID_SPELL_UNIT_SPAWNER:
            case TID.TID_SPELL_SUMMON_DOGS:
                return typeof(UnitSpawnerSpell);
            case TID.TID_SPELL_UNIT_TRANSFORM:
                return typeof(UnitTransformSpell);
            default:
                return typeof(Spell);
        }
    }
}
