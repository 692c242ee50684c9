/*
 * Runs the helper state machines on a fixed timer while a village scene is shown. Loading a
 * battle-map scene starts them if the scene is a village and stops them otherwise, and loading a
 * map scene stops them. Each tick advances every machine and drops the finished ones afterwards.
 * The first-chest helper is added only while the saved CHEST_COLLECTED value is not "1".
 */
using System.Collections.Generic;
using UnityEngine;

using System;

public class UserHelperManager : Singleton<UserHelperManager>
{
    /// <summary>
    /// Seconds between ticks, and also the time step passed to each machine instead of measured
    /// elapsed time.
    /// </summary>
    public float _frequency;
    List<UserHelperStateMachine> _stateMachines;
    List<UserHelperStateMachine> _toRemove;
    /// <summary>
    /// Cached count of _stateMachines, refreshed whenever machines are added or removed.
    /// </summary>
    int _numStateMachines;

    public UserHelperManager()
    {
      
    }

    void Start()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += startVillageStatesMachine;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += finishBattleMapStatesMachine;
    }

    void startVillageStatesMachine()
    {
        if (!Singleton<SceneManager>.Instance.isVillage())
        {
            finishBattleMapStatesMachine();
            return;
        }

        // The lists are created here, so addStateMachines may only be called after this has run.
        _stateMachines = new List<UserHelperStateMachine>();
        _toRemove = new List<UserHelperStateMachine>();

        initStateMachines();

        InvokeRepeating("update", 0, _frequency);

    }

    void initStateMachines()
    {
        if (!SaveSys.getString("CHEST_COLLECTED","0").Equals("1"))
        {
            UHFirstChest uHFC = new UHFirstChest();
            addStateMachines(uHFC);
        }
    }


    void finishBattleMapStatesMachine()
    {
        if (_stateMachines != null)
        {
            _stateMachines.Clear();
            _toRemove.Clear();
        }
        _numStateMachines = 0;
        CancelInvoke("update");
    }


    private void update()
    {
        if (Singleton<SceneManager>.Instance.isLoadingScene())
        {
            return;
        }

        // Finished machines are only collected here and removed after the loop, so the index walk
        // over the list is not disturbed.
        for (int i = 0; i < _numStateMachines; i++)
        {
            _stateMachines[i].update(_frequency);
            if (_stateMachines[i].isFinish())
            {
                _toRemove.Add(_stateMachines[i]);
            }
        }
        if (_toRemove.Count > 0)
        {
            for (int i = _toRemove.Count, j = 0; j < i; j++)
            {
            _stateMachines.Remove(_toRemove[0]);
            _toRemove.RemoveAt(0);

            }
            _numStateMachines = _stateMachines.Count;
        }

    }

    public void addStateMachines(UserHelperStateMachine stateMachine)
    {
        _stateMachines.Add(stateMachine);
        stateMachine.init();
        _numStateMachines = _stateMachines.Count;
    }

    void OnDestroy()
    {
        CancelInvoke();
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= startVillageStatesMachine;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= finishBattleMapStatesMachine;
    }
}
