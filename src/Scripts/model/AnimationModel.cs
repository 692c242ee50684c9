/// <summary>
/// Row type filled by BaseModel from its CSV: a name and an export name for each level.
/// </summary>
public class AnimationModel : BaseModel<AnimationModel> {

	public string Name;
	public string ExportName;
}
