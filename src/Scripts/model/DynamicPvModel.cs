/// <summary>
/// Adds only an empty constructor to BaseModel&lt;DynamicPvModel&gt;.
/// </summary>
public class DynamicPvModel : BaseModel<DynamicPvModel> {
	public DynamicPvModel() {	
	}
}
