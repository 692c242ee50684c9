public class BillingShopModel : BaseModel<BillingShopModel> {

	public string Name;		// product id in the app store
	public TID TID;
	public int Diamonds;
}
