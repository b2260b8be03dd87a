/// <summary>
/// Shop tabs in display order; NumberOfEnums equals 6, the number of categories.
/// </summary>
public enum ShopCategory
{
	InAppPurchase,
	Building,
	Worker,
	Shield,
	Trap,
	Decoration,
	NumberOfEnums
}
