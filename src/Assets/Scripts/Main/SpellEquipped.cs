/*
 * Holds the player's four equipped spell slots as TIDs, with TID_NONE marking an empty slot. Each
 * change updates the list, then sends a SetSpell command carrying all four slots as integer
 * strings; equipSpell skips sending while SceneManager reports a loading scene. Positions are list
 * indices 0 to 3, and any other value makes the List indexer throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellEquipped
{
    public const int MAX_SPELLS_EQUIPPED = 4;

    /// <summary>
    /// The constructor creates four entries, and the methods here only replace items, never adding
    /// or removing.
    /// </summary>
    private List<TID> _spells;

    public SpellEquipped()
    {
        _spells = new List<TID>();
       
        for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
        {
            _spells.Add(TID.TID_NONE);
        }
    }
    
    //-------------SPELLS---------------
    public void equipSpell(TID tid, int pos)
    {        
    	_spells[pos] = tid;
        if (!SceneManager.Instance.isLoadingScene())
        {
            var spells = new string[MAX_SPELLS_EQUIPPED];
    		for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
    		{
    			spells[i] = _spells[i].ToStringAsInt();
    		}
            GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.SetSpell, this, spells);
        }
    }
    
    //Interchange spell from different Pos
    public void swapSpellPos(int pos1, int pos2)
    {
        // Swapping a slot with itself leaves the slots unchanged but still sends the command.
        var tempSpell = _spells[pos1];
        _spells[pos1] = _spells[pos2];
        _spells[pos2] = tempSpell;
        
        var spells = new string[MAX_SPELLS_EQUIPPED];
		for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
		{
            spells[i] = _spells[i].ToStringAsInt();
		}
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.SetSpell, this, spells);
    }
    
    //Quit spell from Pos
    public void unEquipSpell(int pos)
    {
        _spells[pos] = TID.TID_NONE;
        
        var spells = new string[MAX_SPELLS_EQUIPPED];
		for (int i = 0; i < MAX_SPELLS_EQUIPPED; i++)
		{
            spells[i] = _spells[i].ToStringAsInt();
		}
        GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.SetSpell, this, spells);
    }
    
    //Get spell from Pos
    public TID getSpellByPos(int pos)
    {
    	return _spells[pos];
    }
    
    //Get Spells
    public List<TID> getSpells()
    {
    	// Returns the live list, so edits made through it change the slots without sending
    	// anything.
    	return _spells;
    }
    
    public bool isEquipped(TID tid)
    {
        // Passing TID_NONE returns true when any slot is empty.
        for (int i = 0; i < _spells.Count; i++)
        {
            if (_spells[i] == tid)
            {
                return true;
            }
        }
        return false;
    }
}
