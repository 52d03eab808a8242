namespace Cyvatix.StoreCore
{
	public enum PurchaseResult
	{
		Success,
		Fail,
		Deferred
	}
}
