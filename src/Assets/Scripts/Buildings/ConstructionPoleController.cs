/*
 * Shows construction poles on a building while it is upgrading or being removed, driven by
 * callbacks from the entity controller's listeners. moveBuilding and loadPoles read the controller
 * stored by initListeners. Starting an upgrade or a removal asks the BattleMap's complement
 * factory to set up construction posts for the entity and this controller. Finishing either one
 * returns every held pole to its pool.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Show Poles when a building is building/upgrading. 
 * */
public class ConstructionPoleController : MonoBehaviour {

	private List<Transform> _poles;
    private BattleMapEntityController _battleMapEntityController;
    
    private void Awake() {    
		// The component has no Update, so it stays disabled and reacts only through listener
		// callbacks.
		enabled=false;
		_poles = new List<Transform>();
    }
    
    public void initListeners(BattleMapEntityController battleMapEntityController) {
        _battleMapEntityController = battleMapEntityController;
        _battleMapEntityController.getListeners().addCanBuildListener(this.moveBuilding, 1);
        _battleMapEntityController.getListeners().addStartUpgradeListener(startUpgrade);

        _battleMapEntityController.getListeners().addFinishUpgradeListener(this.finishUpgrade);
        
        // Removal reuses startUpgrade, so poles show the same way during a removal as during an
        // upgrade.
        _battleMapEntityController.getListeners().addStartRemoveListener(this.startUpgrade);
        _battleMapEntityController.getListeners().addFinishRemoveListener(this.finishRemove);
    }

    /** 
     * In the attack the CSReplayer creates all the buildings, when they have state=DONE, so before the server fire 
     * the upgradeStart there is no time to add the constructionPoles. This fixes that.
     * */
    private void onBattleMapLoaded() {
        if (_battleMapEntityController != null) {
            if (_battleMapEntityController.isUpgrading() || _battleMapEntityController.isRemoving()) {
                startUpgrade();
            }
        }
    }

    private void startUpgrade() {
        loadPoles();
    }
    
    private void finishRemove() {
        finishUpgrade(true);
    }

    private void finishUpgrade(bool successful) {
        clearPoles();
    }

    private bool moveBuilding(bool canBuild) {
        // Poles load only when an upgrade or removal is running and none are held yet, so repeated
        // can-build checks don't load them twice. The method always returns true.
        if (_battleMapEntityController.isUpgrading() || _battleMapEntityController.isRemoving()) {
            if (_poles == null || _poles.Count == 0) {
                loadPoles();
                //The scale and pos are updated in the UpdateConstructionPoleStatus
            }
        }
        return true;
    }

    public void addPole(Transform pole) {
        if (this._poles == null) {
            // A null list is recreated rather than failing.
            this._poles = new List<Transform>();
        }
		this._poles.Add(pole);
	}

    private void loadPoles() {
		Singleton<BattleMap>.Instance.getComplementFactory().setupConstructionPosts(_battleMapEntityController.getBattleMapGameEntity(), this);
    }

    private void clearPoles() {
        if (_poles != null) {
            for (int i = _poles.Count - 1; i >= 0; i--) {
                // Each pole's scale is put back to 1 before it goes back to the pool, so a reused
                // pole starts unscaled.
                _poles[i].setScale(1,1,1);
                PoolSystem.buildingConstructionPolesPrefabPool.free(_poles[i].gameObject);
            }
            _poles.Clear();
        }
    }

	private void OnDestroy() {
        clearPoles();
		if (_battleMapEntityController != null) {
		    _battleMapEntityController.getListeners().removeCanBuildListener(this.moveBuilding);
		    _battleMapEntityController.getListeners().removeStartUpgradeListener(this.startUpgrade);
		    _battleMapEntityController.getListeners().removeFinishUpgradeListener(this.finishUpgrade);
		    _battleMapEntityController.getListeners().removeStartRemoveListener(this.startUpgrade);
		    _battleMapEntityController.getListeners().removeFinishRemoveListener(this.finishRemove);
		}   
	}
}
