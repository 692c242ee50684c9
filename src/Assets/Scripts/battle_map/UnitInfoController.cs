using UnityEngine;
using System.Collections.Generic;

public class UnitInfoController{
	public class UnitInfoIterator:IIterator{
		private IList<UnitInfo> group;
		private int position;

		public UnitInfoIterator(IList<UnitInfo> group){
			this.group=group;
			position=0;
		}

		public bool hasNext(){
			return position<group.Count;
		}

		public object next(){
			object val=group[position];
			position++;
			return val;
		}
	}

	public class UnitInfo{
		public int ID,x,y,orientation,buildingID;
		public TID unitTID;
		public int level;
		public bool dead;

		public UnitInfo(int ID,TID unitTID,int level,int x,int y,int orientation,int buildingID,bool dead){
			this.ID=ID;
			this.unitTID=unitTID;
			this.level=level;
			this.x=x;
			this.y=y;
			this.orientation=orientation;
			this.buildingID=buildingID;
			this.dead=dead;
		}
	}
	
	public List<UnitInfo> unitInfos;
	
	public UnitInfoController(){
		unitInfos=new List<UnitInfo>();
	}

	public void addUnitInfo(int ID,TID unitTID,int level,int buildingID,int x,int y,int orientation,bool dead){
		unitInfos.Add(new UnitInfo(ID,unitTID,level,x,y,orientation,buildingID,dead));
	}

	public void addUnitInfo(int ID,TID unitTID,int level){
		unitInfos.Add(new UnitInfo(ID,unitTID,level,0,0,0,0,false));
	}

	public void addUnitInfo(int ID,TID unitTID,int level,int buildingID){
		unitInfos.Add(new UnitInfo(ID,unitTID,level,0,0,0,buildingID,false));
	}

	public void addUnitInfo(UnitInfo unitInfo){
		addUnitInfo(unitInfo.ID,unitInfo.unitTID,unitInfo.level,unitInfo.buildingID,unitInfo.x,unitInfo.y,unitInfo.orientation,unitInfo.dead);
	}

	public bool containsTID(TID unitTID){
		for(int i=0;i<unitInfos.Count;i++)
			if(unitInfos[i].unitTID==unitTID)
				return true;
		return false;
	}
	
	/**
	* It counts how many {@link UnitInfo} whose attribute {@link UnitInfo#unitTID} is <code>TID</code>.
	* 
	* @param unitTID
	* 
	* @return the quentity counted
	*/
	public int getCount(TID unitTID,int level){
		int count=0;
		for(int i=0;i<unitInfos.Count;i++)
			if(unitInfos[i].unitTID==unitTID&&unitInfos[i].level==level)
				count++;
		return count;
	}
	
	/**
	* It counts how many {@link UnitInfo} whose attribute {@link UnitInfo#unitTID} is <code>TID</code>.
	* 
	* @param unitTID
	* 
	* @return the quentity counted
	*/
	public int getCount(TID unitTID){
		int count=0;
		for(int i=0;i<unitInfos.Count;i++)
			if(unitInfos[i].unitTID==unitTID)
				count++;
		return count;
	}
	
	public int getCount(){
		return unitInfos.Count;
	}

	/**
	* It takes every type of {@link #unitInfos} from «unitAtlas» (it uses :<code>TID</code> and <code>level</code>) and adds up its «housingSpace».
	*  
	* @return the sum of all {@link BaseUnitModel#housingSpace}.
	*/
	public int getHousingSpace(){
		int space=0;
		for(int i=0;i<unitInfos.Count;i++){
			TID tID=unitInfos[i].unitTID;
			int level=unitInfos[i].level;
			int _space=BaseModel<UnitModel>.getByTID(tID,level).HousingSpace;
			space+=_space;
		}
		return space;
	}
	
	/**
	* It takes every type of {@link #unitInfos} from «unitAtlas» (it uses :<code>TID</code> and <code>level</code>) and adds up its «housingSpace» if it is dead.
	*  
	* @return the sum of all {@link BaseUnitModel#housingSpace} if it is dead.
	*/
	public int getHousingSpaceDeployed(){
		int space=0;
		for(int i=0;i<unitInfos.Count;i++){
			if(unitInfos[i].dead){
				TID tID=unitInfos[i].unitTID;
				int level=unitInfos[i].level;
				int _space=BaseModel<UnitModel>.getByTID(tID,level).HousingSpace;
				space+=_space;
			}
		}
		return space;
	}

	/**
	* It takes every type of {@link #unitInfos} from «unit» (it uses :<code>TID</code> and <code>level</code>) and adds up its 1/«mapRepresentation».<p>
	* Note: the result is rounded up.
	*  
	* @return the sum of all 1/{@link UnitModel#getMapRepresentation()}.
	*/
	public int getTotalUnitsDependingOnMapRepresentation(){
		float total=0;
		for(int i=0;i<unitInfos.Count;i++){
			TID tID=unitInfos[i].unitTID;
			int level=unitInfos[i].level;
			UnitModel model=BaseModel<UnitModel>.getByTID(tID,level);
			total+=1f/model.MapRepresentation;
		}
		return Mathf.CeilToInt(total);
	}
	
	public IList<UnitInfo> getDeadUnits(){
		IList<UnitInfo> unitsDead=new List<UnitInfo>();
		for(int i=0;i<unitInfos.Count;i++)
			if(unitInfos[i].dead)
				unitsDead.Add(unitInfos[i]);
		return unitsDead;
	}
	
	public List<TID> getTIDs(){
		List<TID> list=new List<TID>();
		for(int i=0;i<unitInfos.Count;i++)
			if(!list.Contains(unitInfos[i].unitTID))
				list.Add(unitInfos[i].unitTID);
		return list;
	}
	
	public IList<int> getLevelsOfTID(TID TID){
		IList<int> list=new List<int>();
		for(int i=0;i<unitInfos.Count;i++)
			if(TID==unitInfos[i].unitTID&&!list.Contains(unitInfos[i].level))
				list.Add(unitInfos[i].level);
		return list;
	}
	
	public bool removeUnitInfo(int ID){
		for(int i=0;i<unitInfos.Count;i++)
			if(unitInfos[i].ID==ID){
				unitInfos.RemoveAt(i);
				return true;
			}
		return false;
	}
	
	public void removeAllUnitInfosTID(TID unitTID){
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].unitTID==unitTID)
				unitInfos.RemoveAt(i);
	}
	
	public bool removeAnyUnitInfo(TID unitTID,int level){
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].unitTID==unitTID&&unitInfos[i].level==level){
				unitInfos.RemoveAt(i);
				return true;
			}
		return false;
	}
	
	/**
	* @param unitID is the {@link UnitInfo} identifier.
	* 
	* @return the {@link UnitInfo} if match the identifier in {@link #unitInfos}, else returns <code>null</code>.
	*/
	public UnitInfo findUnitInfo(int unitID){
		UnitInfo unitInfo=null;
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].ID==unitID){
				unitInfo=unitInfos[i];
				break;
			}
		return unitInfo;
	}

	/**
	* @param unitTID is the unit type identifier of the {@link UnitInfo} we are looking for.
	* 
	* @return the {@link UnitInfo} if match the identifier in {@link #unitInfos}, else returns <code>null</code>.
	*/
	public UnitInfo findAnyUnitInfo(TID unitTID,int level=-1){
		UnitInfo unitInfo=null;
		bool checkLevel=level>0;
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].unitTID==unitTID){
				if(checkLevel){
					if(unitInfos[i].level==level){
						unitInfo=unitInfos[i];
						break;
					}
				}
				else{
					unitInfo=unitInfos[i];
					break;
				}
			}
		return unitInfo;
	}
	
	public UnitInfo findAnyUnitInfoAlive(TID unitTID,int level=-1){
		UnitInfo unitInfo=null;
		bool checkLevel=level>0;
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].unitTID==unitTID&&!unitInfos[i].dead){
				if(checkLevel){
					if(unitInfos[i].level==level){
						unitInfo=unitInfos[i];
						break;
					}
				}
				else{
					unitInfo=unitInfos[i];
					break;
				}
			}
		return unitInfo;
	}
	
	/**
	* Changes field «dead» to <code>true</code> in {@link UnitInfo} which matchs with <code>ID</code>.
	* 
	* @param ID is the {@link UnitInfo} identifier.
	*/
	public void setDead(int ID){
		for(int i=unitInfos.Count-1;i>=0;i--)
			if(unitInfos[i].ID==ID){
				unitInfos[i].dead=true;
				break;
			}
	}
	
	public IIterator getUnitInfoIterator(){
		return new UnitInfoIterator(unitInfos);
	}

	public void clear(){
		unitInfos.Clear();
	}
	
	public UnitInfoController clone(){
		UnitInfoController unitInfoCtrl=new UnitInfoController();
		for(int i=0;i<unitInfos.Count;i++)
			unitInfoCtrl.addUnitInfo(unitInfos[i].ID,unitInfos[i].unitTID,unitInfos[i].level,unitInfos[i].buildingID,unitInfos[i].x,unitInfos[i].y,unitInfos[i].orientation,unitInfos[i].dead);
		return unitInfoCtrl;
	}
}
