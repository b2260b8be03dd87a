public enum ShopCategory
{
	InAppPurchase,
	Building,
	Worker,
	Shield,
	NumberOfEnums
}
