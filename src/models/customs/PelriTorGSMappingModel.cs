public class PelriTorGSMappingModel : BaseModel<PelriTorGSMappingModel>
{
	// data from the Excel columns (must match excel column name)
	public string	Name;
	public string	DocId;
	public string	SheetId;
	public string	Url;
}
