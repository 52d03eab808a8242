namespace Cyvatix.StoreCore
{
	public enum StoreType
	{
		GooglePlay,
		iOSAppStore,
		MacAppStore,
		WindowsStore
	}
}
