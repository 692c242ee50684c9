using System.Collections.Generic;
using System;
using UnityEngine;

public class QuestModel : BaseModel<QuestModel>
{	// data from the Excel columns (must match excel column name)
	public string	Name;
	public TID		TID;
	public string	TaskTID;
	public string	Action;                                         // spell throw_arrow
	public int		ActionCount;                                    // 1       
	public string	ActionData;                                     // arrow
	public string	NodeTID;                                        // castle    
    public int		MinNodeLevelPlus;                               // 1   
    public int		MaxNodeLevelPlus;                               // 2
	public int		MinPlayerLevel;                                 // 1   
    public int		MaxPlayerLevel;                                 // 2   
	public string	RewardClass;									// any value in the column
	public string	QuestClass;										// Destroy or Defend
	public string	IconExportName;									// icon to show in the overlay view

	// given a player level, the function calculates the quest tasks
	public static QuestModel[] getRandomGivenPlayerLevel(int playerLvl, int numQuests)
	{
		IList<QuestModel> allQuests = getAllExcelRows();
		// dictionary needed to group quests by classes
		IDictionary<string, List<QuestModel> > QuestClasses = new Dictionary<string, List<QuestModel> >();
		IList<string> classes = new List<string>(allQuests.Count);
		for (int ii = 0; ii < allQuests.Count; ii++)
		{
			QuestModel quest = allQuests[ii];
			if( quest.MinPlayerLevel <= playerLvl && playerLvl <= quest.MaxPlayerLevel )
			{
				List<QuestModel> questsInClass = null;
				if (QuestClasses.TryGetValue(quest.QuestClass, out questsInClass) == false)
				{//class assoc data doesn't exist
					questsInClass = new List<QuestModel>(1);
					QuestClasses.Add(quest.QuestClass, questsInClass);
					classes.Add(quest.QuestClass);
				}
				questsInClass.Add(quest);
			}
		}

		QuestModel[] results = new QuestModel[numQuests];
		int classIndex = 0;
		int numClass = classes.Count;
		if (numClass == 0)
			return new QuestModel[0];
		IDictionary<string, bool> addReward = new Dictionary<string, bool>();
		// chose items from the pool, making sure that the quest class and reward class differ
		for (int ii = 0; ii < numQuests; ii++)
		{
			List<QuestModel> classAssoc = QuestClasses[classes[classIndex]];
			int failSafeCount = 1000;//just in case
			int randomIndex = 0;
			do
			{
                randomIndex = UnityEngine.Random.Range(0,classAssoc.Count);
				if( addReward.ContainsKey(classAssoc[randomIndex].RewardClass) == false )
					break;
			} while( failSafeCount-- > 0 );
			results[ii] = classAssoc[randomIndex];
			addReward[results[ii].RewardClass] = true;
			// increment and wrap indexes
			classIndex = classIndex + 1 == numClass ? 0 : classIndex + 1;		
		}
		return results;
	}

	public string getSubject()
	{
		string subject = string.Empty;
		if( string.IsNullOrEmpty(ActionData) == false )
		{
			switch (TID)
			{
				case TID.TID_DEPLOY_TROOP:
				case TID.TID_KILL_TROOP:
					subject = TextModel.findByNameAndReplaceLbs( BaseModel<UnitModel>.FindByName( ActionData ).CharacterNameTID );
					break;
				case TID.TID_DEPLOY_SPELL:
					subject = TextModel.findByNameAndReplaceLbs( BaseModel<SpellModel>.FindByName( ActionData ).SpellNameTID );
					break;
			}
		}
		return subject;
	}

	//this function is related to how nodes are populated, currently only ANY (PvE around) and PLAYER
	public string getTargetNode()
	{
		if( NodeTID.Split(new char[] {','}).Length > 1 )//it's an 'any' quest
			return TextModel.findByNameAndReplaceLbs( TID.TID_WORD_ANY );
		return TextModel.findByNameAndReplaceLbs( TID.TID_WORD_PLAYER );
	}
}
