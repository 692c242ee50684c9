/// <summary>
/// Stored quest-giver round: offered quest models, the accepted offer's index (-1 for none), and a
/// counter.
/// </summary>
public struct QuestGuyHistory
{
	public QuestModel[] questRound;
	public int selIndx;

	public int nextQuestAvaliable;

	public QuestGuyHistory(QuestModel[] questRound, int selIndx, int nextQuestAvaliable)
	{
		this.selIndx = selIndx;
		this.nextQuestAvaliable = nextQuestAvaliable;
		this.questRound = questRound;
	}
}
