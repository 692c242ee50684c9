/// <summary>
/// The categories of the items (ItemModel.ItemCategory in upper case). SIZE is the number of categories.
/// </summary>
public enum EItemCategory {
	UNITS,
	BUILDINGS,
	BUFF,
	SIZE
}
