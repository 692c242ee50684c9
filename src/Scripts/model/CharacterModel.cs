/// <summary>
/// Derives from BaseModel with itself as the generic type argument.
/// </summary>
public class CharacterModel : BaseModel<CharacterModel> {

	/// <summary>
	/// Adds no setup of its own beyond the base constructor.
	/// </summary>
	public CharacterModel() {
		
	}
}
