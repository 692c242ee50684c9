/// <summary>
/// Wraps one offered Quest with its index (passed to the base GraphNode), a Doing or NotDoing
/// state, a selection flag and a level. New nodes start NotDoing and unselected. setState and
/// setSelected raise their event on every call, even when the value is unchanged. That is how
/// QuestButtonGUI and GUIChapterInfo keep their display in step.
/// </summary>
public class QuestGraphNode : GraphNode
{
	public enum State { NotDoing = 0, Doing = 1 }

	public delegate void SelectionChanged(bool selected);
	public event SelectionChanged OnSelectionChanged;

	public delegate void StateChanged(State state);
	public event StateChanged OnStateChanged;

	private Quest				quest;

	private State				state;
	private bool				selected;
	private int					level;

	public QuestGraphNode(Quest q, int indx) : base(indx)
	{
		quest = q;
		state = State.NotDoing;
		selected = false;
	}
		
	public bool isAvaliable(){
		return state == State.NotDoing;
	}

	public bool isDoing(){
		return state == State.Doing;
	}

	public bool isSelected(){
		return selected;
	}

    public State getState()
    {
        return state;
    }
	
	public int getLevel(){
		return level;
	}

	public void setLevel(int level){
		this.level = level;
	}

	public void setState(State state){
		this.state = state;
		if (OnStateChanged != null) {
			OnStateChanged (state);
		}
    }
	
	public Quest getQuest(){
		return quest;
	}

	public void setSelected(bool selected){
		this.selected = selected;
		if (OnSelectionChanged != null) {
			OnSelectionChanged (selected);
		}
	}
}
