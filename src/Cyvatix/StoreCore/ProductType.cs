namespace Cyvatix.StoreCore
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}
}
