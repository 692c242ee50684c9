/// <summary>
/// Declares a row type with no columns of its own beyond what BaseModel supplies.
/// </summary>
public class TutorialOldGuModel : BaseModel<TutorialOldGuModel>
{	
}
