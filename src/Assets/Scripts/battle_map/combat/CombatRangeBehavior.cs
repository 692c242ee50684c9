public abstract class CombatRangeBehavior{
	public int aggroRange,attackRange,minAttackRange;
	/** The Query name is "Query_<entity_name>_Range_Spots_Of_Target", it is a registered query and exists only one for each entity type. */
	protected int allSidesQueryID;
	/** The Query name is "Query_<entity_name>_Range_Side_Spots_Of_Target". */
	protected int someSidesQueryID;
	public abstract bool isTargetAttackable(int cx,int cy,int width,int height,int tx,int ty,int tWidth,int tHeight);
	public abstract bool isTargetAttackable(Point cell,int width,int height,Point cellOther,int withOther,int heightOther);
	public abstract PointMetadata getTacticalPosition(BattleMapGameEntity owner,BattleMapGameEntity target,Side side);

	/**
	* @param battleMap is the battleMap
	* @param ownerName if null, the {@link #allSidesQueryID} and {@link #someSidesQueryID} can't be queried.
	* @param aggroRange is the {@link #aggroRange}
	* @param attackRange is the {@link #attackRange}
	*/
	public CombatRangeBehavior(BattleMap battleMap,string ownerName,int aggroRange,int attackRange){
		if(!string.IsNullOrEmpty(ownerName)){
			allSidesQueryID=battleMap.getTPS().getQueryID(QueryNames.constructQueryOfEntity(ownerName,"Query_<entity_name>_Range_Spots_Of_Target"));
			someSidesQueryID=battleMap.getTPS().getQueryID(QueryNames.constructQueryOfEntity(ownerName,"Query_<entity_name>_Range_Side_Spots_Of_Target"));
		}
		this.aggroRange=aggroRange;
		this.attackRange=attackRange;
	}

	/**
	* It uses the pivot cell as the main reference point, because ATM buildings can't move. Also, attacker units pivot can't be in a side diagonal.
	* 
	* @param owner the attacker building.
	* @param target the target.
	* 
	* @return a {@link Boolean} indicating if the target is detected or not.
	*/
	public bool isTargetAttackable(DefenseBuilding owner,BattleMapGameEntity target){
		return isTargetAttackable(owner.getBlockingPivotCell().x,owner.getBlockingPivotCell().y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW,target.cellsCollH);
	}

	/**
	* 
	* @param owner the attacker.
	* @param target the target.
	* 
	* @return returns <code>true</code> if the target is attackable, else <code>false</code>.
	*/
	public bool isTargetAttackable(Unit owner,BattleMapGameEntity target){
		bool result=false;
		if(PathFinderExtensions.isAnyBuilding(target.getCommonModel().getTID()))
			result=BuildingExtensions.isBuildingAttackable((Building)target,this,owner);
		else
			result=isTargetAttackable(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW,target.cellsCollH);
		return result;
	}
	
	/**
	* @param cell is the attacker cell
	* @param width is the attacker cell width
	* @param height is the attacker cell height
	* @param cellOther is the other target cell
	* @param widthOther is the target cell width
	* @param heightOther is the target cell height
	* 
	* @return returns <code>true</code> if the target is detectable, else <code>false</code>.
	*/
	public bool isTargetDetectable(Point cell,int width,int height,Point cellOther,int widthOther,int heightOther){
		return TileUtils.insideRangeEllipse(cell,width,height,cellOther,widthOther,heightOther,aggroRange,Comparation.lessOrEqual);
	}

	/**
	* @param cx is the attacker cell
	* @param width is the attacker cell width
	* @param height is the attacker cell height
	* @param cellOther is the other target cell
	* @param widthOther is the target cell width
	* @param heightOther is the target cell height
	* 
	* @return returns <code>true</code> if the target is detectable, else <code>false</code>.
	*/
	public bool isTargetDetectable(int cx,int cy,int width,int height,int tx,int ty,int tWidth,int tHeight){
		return TileUtils.insideRangeEllipse(new Point(cx,cy),width,height,new Point(tx,ty),tWidth,tHeight,aggroRange,Comparation.lessOrEqual);
	}
}
