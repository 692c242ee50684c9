/*
 * Keeps a list of captured PVE entries with at most one per PVEId. addCaptureInfo checks
 * findCaptureInfo first and drops an entry whose id is already present. findCaptureInfo scans in
 * insertion order and returns the first CompareTo match, or null.
 */
using UnityEngine;
using System.Collections.Generic;


public class CaptureManager {
    
	#region Fields
    private List<CaptureInfo> _capturePVE;
	#endregion
    #region Methods
    public CaptureManager(){
        _capturePVE = new List<CaptureInfo>();
    }

    public void addCaptureInfo(CaptureInfo newCapture){
        if (findCaptureInfo(newCapture.PVEId) == null)
        {
            _capturePVE.Add(newCapture);
        }
    }
    public CaptureInfo findCaptureInfo(string id){
        for (int i = 0; i < _capturePVE.Count; ++i){
            if (_capturePVE[i].PVEId.CompareTo(id) == 0){
                return _capturePVE[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the live list, so changes made by the caller affect this manager and the count from
    /// getCurrentCapNumber.
    /// </summary>
    public List<CaptureInfo> getCapturePVE(){
        return this._capturePVE;
    }
    public int getCurrentCapNumber(){
        return this._capturePVE.Count;
    }
    #endregion
}

public class CaptureInfo {
    public string PVEId;
    public Point PVEPos;
    public TID PVEType;
    public int PVELvl;
    public double timeCaptured;
    public double lastProcessTime;
    
}
