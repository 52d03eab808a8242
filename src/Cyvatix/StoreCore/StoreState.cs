namespace Cyvatix.StoreCore
{
	public enum StoreState
	{
		StandBy,
		Connecting,
		ProductsRequsting,
		Purchasing,
		Restoring
	}
}
